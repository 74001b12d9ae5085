/*
 * Keeps a ScrollRect's horizontal position inside a range sized by the number of content children,
 * and can snap or jump to one child. The range starts at scrollPositionOffset, and
 * scrollPositionWidth is split evenly among the children. Update clamps to this range every frame.
 * Snapping eases toward the nearest child with SmoothDamp, and dragging or disabling stops any
 * running coroutine.
 */
using System.Collections;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

public class ScrollPositionSnapper : InitializationBehaviour
{
    [HideInInspector]
    public ScrollDirections scrollDirection;
    private ScrollRect scrollRect;
    private float smoothVelocity;
    
    [SerializeField]
    private Transform contentTransform;
    public float scrollPositionOffset = -0.25f;
    public float scrollPositionWidth = 1.75f;

    [HideInInspector]
    public float snapSpeed = 0.25f;
    private float _scrollPos;

    public enum ScrollDirections
    {
        Horizontal,
        Vertical,
    }

    private int packageCount
    {
        get { return contentTransform.childCount; }
    }

    private float minScrollPosition
    {
        get
        {
            return scrollPositionOffset;
        }
    }

    /// <summary>
    /// Example: 5 children and a width of 1.75 give 0.35 per child.
    /// </summary>
    private float packageWidth
    {
        get
        {
            return scrollPositionWidth / packageCount;
        }
    }

    /// <summary>
    /// With that example and an offset of -0.25, the maximum is -0.25 + 4 * 0.35 = 1.15.
    /// </summary>
    private float maxScrollPosition
    {
        get
        {
            return minScrollPosition + (packageCount - 1) * packageWidth;
        }
    }

    protected override IEnumerable AwakeEx()
    {
        scrollRect = GetComponent<ScrollRect>();

        return base.AwakeEx();
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        StopAllCoroutines();
    }

    public void OnDragBegin()
    {
        // Cancels any snap in progress so it does not fight the user's drag.
        StopAllCoroutines();
    }

    public void OnDragEnd()
    {
    }

    private void Update()
    {
        if (scrollRect.horizontalNormalizedPosition < minScrollPosition) {
            scrollRect.horizontalNormalizedPosition = minScrollPosition;
        }
        if (scrollRect.horizontalNormalizedPosition > maxScrollPosition) {
            scrollRect.horizontalNormalizedPosition = maxScrollPosition;
        }
    }

    private int NormalizedPositionToNearestPackageIndex(float position)
    {
        int index = 0;
        // Children sit at steps of 1/(count-1); with 5 children these are 0, 0.25, 0.5, 0.75 and
        // 1. A position of 0.6 is nearest 0.5, giving index 2. Ties keep the lower index, and a
        // position more than 1 away from every step gives 0.
        float packageStep = 1f / (packageCount - 1);
        float nearest = 1;

        for (int i = 0; i < packageCount; i++)
        {
            float diff  = Mathf.Abs(i * packageStep - position);
            if(diff < nearest)
            {
                nearest = diff;
                index = i;
            }
        }

        return index;
    }

    private float PackageIndexToNormalizedPosition(int index)
    {
        return index / (float)(packageCount - 1);
    }

    private IEnumerable SnapScrolling()
    {
        float currentPos = scrollRect.horizontalNormalizedPosition;
        if (scrollDirection == ScrollDirections.Vertical)
        {
            currentPos = scrollRect.verticalNormalizedPosition;
        }
        // The velocity is reset so each snap starts from rest.
        smoothVelocity = 0;

        int index = NormalizedPositionToNearestPackageIndex(currentPos); 
        float targetPos = PackageIndexToNormalizedPosition(index);

        while (currentPos != targetPos)
        {
            currentPos = Mathf.SmoothDamp(currentPos, targetPos, ref smoothVelocity, snapSpeed);
            if (scrollDirection == ScrollDirections.Horizontal)
            {
                scrollRect.horizontalNormalizedPosition = currentPos;
            }
            else
            {
                scrollRect.verticalNormalizedPosition = currentPos;
            }
            // Waits one frame per SmoothDamp step until the position equals the target exactly.
            yield return new WaitForEndOfFrame();
        }
    }

    public void FocusOnPackage(int index)
    {
        // Only stores the target; JumpToPackage applies it. With the example above, index 3 gives
        // -0.25 + 2 * 0.35 = 0.45.
        _scrollPos = minScrollPosition + (index-1) * packageWidth;
    }

    public void JumpToPackage()
    {
        scrollRect.horizontalNormalizedPosition = _scrollPos;
    }
}
