/*
 * Moves a selection through a list of UI Selectables in response to button events while this input
 * layer has focus. One frame after gaining focus it rescans the Selectables and sorts them. Button
 * events from the base class then step through that order, activate the current item or nudge a
 * slider. currentSelected is kept during mouse or touch use, but the EventSystem selection is
 * cleared then, and it is restored only once a controller is used again.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ListViewInputActions : PortalInputActions {

    /// <summary>
    /// Without a valid selection, start from the last selectable in sorted order instead of the
    /// first.
    /// </summary>
    public bool selectLastInsteadFirst = false;

    /// <summary>
    /// When true, landing on a Toggle switches it on and A does not flip it; when false, only A
    /// flips it.
    /// </summary>
    public bool autoToggleOnSelectToggle = true;

    /// <summary>
    /// When null, every Selectable in Selectable.allSelectables is searched instead of this root's
    /// children, inactive ones included.
    /// </summary>
    public Transform selectablesParent;
    List<Selectable> selectables = new List<Selectable>();
    EventSystem eventSystem;
    Selectable currentSelected;
    PointerTypeManager ptm;

    protected override IEnumerable AwakeEx() {
        // Both base initialization and the lookup that fills ptm must finish first, since every
        // handler below reads ptm.
        yield return WaitAll(base.AwakeEx(), this.GetService( out this.ptm ));

        this.eventSystem = EventSystem.current;

        this.OnButtonEvent += this.MainMenuInputActions_OnButtonEvent;
    }

    protected override void Update() {
        base.Update();

        //focus fix
        if ( !this.HasFocus ) {
            return;
        }

        // A lost or invalid selection is replaced at once; for mouse or touch the EventSystem
        // selection is cleared right after, leaving only currentSelected set.
        if(this.HasFocus && this.SelectionOk() == false ) {
            this.currentSelected = this.GetFirstSelectable();
            this.SetSelected( this.currentSelected );

            if ( this.ptm.lastPointerType != PointerTypeManager.PointerType.CONTROLLER )
                this.SetSelected( null );
        }
    }

    protected override void OnEnableEx() {
        base.OnEnableEx();

        ptm.OnInputTypeChanged += Ptm_OnInputTypeChanged;

        // Run once directly so the selection matches the current device as soon as the layer is
        // enabled.
        this.Ptm_OnInputTypeChanged();
    }

    protected override void OnDisableEx() {
        base.OnDisableEx();

        ptm.OnInputTypeChanged -= Ptm_OnInputTypeChanged;

        this.currentSelected = null;
    }

    private void Ptm_OnInputTypeChanged() {
        if(this.SelectionOk() == false) { 
            this.SetSelected( this.GetFirstSelectable() );
        }

        if ( this.ptm.lastPointerType != PointerTypeManager.PointerType.CONTROLLER )
            this.SetSelected( null );
    }

    protected override void OnFocus() {
        // Keeping focused false makes SetSelected skip selecting until the rescan one frame later
        // has run.
        this.focused = false;

        this.StartCoroutine( this.DelayedResearchSelectables() );
    }

    protected override void OnUnFocus() {
        this.focused = false;
    }

    IEnumerable DelayedResearchSelectables() {
        yield return null;

        this.ResearchSelectables();

        this.focused = true;
    }

    /// <summary>
    /// Positions are cached so the comparer does no component lookups. Higher y sorts first, then
    /// lower x: items at (100, 500), (50, 300) and (200, 500) sort as (100, 500), (200, 500), (50,
    /// 300).
    /// </summary>
    public void ResearchSelectables() {
        if ( this.selectablesParent == null )
            this.selectables = Selectable.allSelectables.Where( x => x.navigation.mode != Navigation.Mode.None ).ToList();
        else {
            this.selectables = this.selectablesParent.GetComponentsInChildren<Selectable>(true).Where( x => x.navigation.mode != Navigation.Mode.None ).ToList();
        }

        var positions = new Dictionary<Selectable, Vector2>();
        for(int i = 0; i < this.selectables.Count; i++) {
            var selectable = this.selectables[ i ];

            positions.Add( selectable, selectable.GetComponent<RectTransform>().position );
        }

        FarseerWorld.StableBubbleSort( selectables, (x,y) => {
            if ( positions[ x ].y < positions[ y ].y )
                return 1;
            else if ( positions[ x ].y > positions[ y ].y )
                return -1;
            else if ( positions[ x ].x < positions[ y ].x )
                return -1;
            else if ( positions[ x ].x > positions[ y ].x )
                return 1;

            return 0;
        } );
    }

    /// <summary>
    /// With a controller the item must also still be the EventSystem's selected object, or a
    /// selection must be under way.
    /// </summary>
    private bool SelectionOk() {
        var valid = this.currentSelected != null && this.currentSelected.IsSelectable();

        if ( this.ptm.lastPointerType == PointerTypeManager.PointerType.CONTROLLER ) {
            return valid && ( this.eventSystem.currentSelectedGameObject == this.currentSelected.gameObject || this.eventSystem.alreadySelecting );
        }

        return valid;
    }

    private void MainMenuInputActions_OnButtonEvent( int gamePadId, ButtonEvent button, CalraFen.ButtonPressState state ) {
        Selectable toSelect = null;

        // Any event, releases included, only restores a valid selection when there is none and
        // does nothing else.
        if(this.SelectionOk() == false) {
            toSelect = this.GetFirstSelectable();
        } else if ( state == CalraFen.ButtonPressState.Pressed ) {
            if ( button == ButtonEvent.UP )
                toSelect = this.GetPrevSelectable();
            else if ( button == ButtonEvent.DOWN )
                toSelect = this.GetNextSelectable();
            else if ( button == ButtonEvent.A ) {
                if ( this.currentSelected is Button ) {
                    ( this.currentSelected as Button ).onClick.Invoke();
                } else if ( autoToggleOnSelectToggle == false && this.currentSelected is Toggle ) {
                    var toggle = this.currentSelected as Toggle;

                    toggle.isOn = !toggle.isOn;
                } else if ( this.currentSelected is TMP_Dropdown ) {
                    var dropdown = this.currentSelected as TMP_Dropdown;

                    // Cycles and wraps: with 3 options, value 2 becomes (2 + 1) % 3 = 0.
                    dropdown.value = ( dropdown.value + 1 ) % dropdown.options.Count;
                }
            }

        } else if ( state == CalraFen.ButtonPressState.Stay ) {
            // Stay repeats while a direction is held, so the slider moves one step per event,
            // clamped by Slider to its range; at 0.015 a step, going from 0 to 1 takes about 67
            // events.
            if ( button == ButtonEvent.RIGHT ) {
                if ( this.currentSelected is Slider ) {
                    var slider = this.currentSelected as Slider;

                    slider.value += slider.wholeNumbers ? 1 : 0.015f;
                }
            } else if ( button == ButtonEvent.LEFT ) {
                if ( this.currentSelected is Slider ) {
                    var slider = this.currentSelected as Slider;

                    slider.value -= slider.wholeNumbers ? 1 : 0.015f;
                }
            }
        }

        if ( toSelect != null )
            this.SetSelected( toSelect );
    }

    /// <summary>
    /// Walks backward with wraparound past items that are not selectable and keeps the current item
    /// if none qualifies. With 5 items and the current at 0, offset 1 gives (0 - 1 + 5) % 5 = 4.
    /// </summary>
    private Selectable GetPrevSelectable() {
        if ( this.SelectionOk() == false ) {
            return this.GetFirstSelectable();
        }

        int currentIndex = this.selectables.IndexOf( this.currentSelected );

        for ( int offset = 1; offset < this.selectables.Count; offset++ ) {
            int index = ( ( currentIndex - offset ) + this.selectables.Count ) % this.selectables.Count;

            if ( this.selectables[ index ].IsSelectable() )
                return this.selectables[ index ];
        }

        return this.currentSelected;
    }

    private Selectable GetNextSelectable() {
        if ( this.SelectionOk() == false ) {
            return this.GetFirstSelectable();
        }

        int currentIndex = this.selectables.IndexOf( this.currentSelected );

        for ( int offset = 1; offset < this.selectables.Count; offset++ ) {
            int index = ( currentIndex + offset ) % this.selectables.Count;

            if ( this.selectables[ index ].IsSelectable() )
                return this.selectables[ index ];
        }

        return this.currentSelected;
    }

    /// <summary>
    /// Prefers the remembered item if still selectable and listed, then the EventSystem's selected
    /// object if it is in the list, then the first or last selectable item; returns null when
    /// nothing qualifies.
    /// </summary>
    private Selectable GetFirstSelectable() {
        if ( this.currentSelected != null && this.currentSelected.IsSelectable() && this.selectables.Contains( this.currentSelected ) )
            return this.currentSelected;

        if ( this.eventSystem.currentSelectedGameObject != null ) {
            var selectable = this.eventSystem.currentSelectedGameObject.GetComponent<Selectable>();

            if ( this.selectables.Contains( selectable ) && selectable.IsSelectable() )
                return selectable;
        }

        if ( this.selectLastInsteadFirst )
            return this.selectables.LastOrDefault( x => x.IsSelectable() );
        else
            return this.selectables.FirstOrDefault( x => x.IsSelectable() );
    }

    bool focused;

    private void SetSelected( Selectable selectable ) {
        // Clearing first makes reselecting the same object a full deselect and select, since the
        // EventSystem ignores a set to the object it already holds; a null argument just clears.
        this.eventSystem.SetSelectedGameObject( null );

        if ( this.focused && selectable != null ) {
            this.currentSelected = selectable;
            selectable.Select();

            if ( this.autoToggleOnSelectToggle && selectable is Toggle ) {
                ( selectable as Toggle ).isOn = true;
            }
        }
    }
}
