/*
 * Tracks which level target is selected and provides a debug menu to browse level packages and
 * mark targets done or not done. The selection can be set at once, after a delay through a single
 * pending coroutine, or on the next scene load via ToSetOnSceneLoad. Every actual change raises
 * SetChanged. The debug menu reads and writes completion state through TargetProfile and
 * StatisticsProfile.
 */
using TordeRel;
using TordeRel.CheatGui;
using TordeRel.Coroutines.CustomCoroutines;
using TordeRel.Math;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Cursor = TordeRel.CheatGui.Cursor;

public class TargetManager : SingletonInitializationBehaviour<TargetManager> {
   public const string levelsPath = "/Project/LevelsSerialized/";
   private int selectedLevelPackage;
   private CoroutineEx targetSetCoroutine;
   private TargetInfo _selectedTarget;
   private LoadingManager loader;

   public TargetInfo SelectedTarget {
      get { return _selectedTarget; }
      private set {
         // Setting the same target again sends no change notification.
         if (_selectedTarget == value) return;
         _selectedTarget = value;
         SetChanged();
      }
   }

   public void SetSelectedTarget( TargetInfo info , float delay = 0 ) {
      if (delay == 0) {
         SelectedTarget = info;
      } else {
         // Only one delayed set can be pending. Further delayed requests made while it waits are
         // dropped, and the first target is applied.
         if (targetSetCoroutine == null)
            StartCoroutine(DelayedTargetSet(info , delay) , out targetSetCoroutine);
      }
   }

   public int globalScore {
      get {
         // Adds the NORMAL-mode high score of every target in every package. HARD scores are not
         // counted.
         int highscore = SingletonInitializationBehaviour<LevelPackages>.instance.levelPackages.Sum(x => (x.targets).Sum(y => y.GetHighScore(SerializedLevel.Mode.NORMAL)));
         return highscore;
      }
   }
   IEnumerable DelayedTargetSet( TargetInfo info , float delay ) {
      if (delay != 0) {
         yield return new WaitForSeconds(delay);
      }
      // Called with no delay, so the set happens at once. The handle is then cleared, so new
      // delayed requests are accepted again.
      SetSelectedTarget(info);
      targetSetCoroutine = null;
   }

   public TargetInfo ToSetOnSceneLoad { get; set; }

   protected override IEnumerable AwakeEx() {
      yield return InitializationBehaviour.WaitAll(base.AwakeEx());

      // Subscribing only after base initialisation means scenes loaded earlier never apply
      // ToSetOnSceneLoad.
      SceneManager.sceneLoaded += SceneManager_sceneLoaded;
   }

   private void SceneManager_sceneLoaded( Scene arg0 , LoadSceneMode arg1 ) {
      if (ToSetOnSceneLoad != null) {
         StartCoroutine(DelayedNextLevelSet());
      }
   }

   IEnumerable DelayedNextLevelSet() {
      // Zero delay means no wait, so the target is applied during this coroutine's first step,
      // before ToSetOnSceneLoad is cleared.
      yield return DelayedTargetSet(ToSetOnSceneLoad,0);
      ToSetOnSceneLoad = null;
   }

   [CheatGuiCustomContent]
   private Cursor DrawLevels( Cursor cursor , bool isRenderPass ) {
      var packages = LevelPackages.instance.levelPackages;
      if (packages.Count == 0) return cursor;
      // The package is read before the arrow buttons change selectedLevelPackage, so a click shows
      // the new package on the next pass.
      var selectedPackage = packages[selectedLevelPackage];

      Rect rect = cursor.Allocate(CheatGui.lineHeight);
      // The header loses one eighth of its width and the rest is split into eight parts. One part
      // goes to each arrow and six to the name. For a width of 800: inc becomes 100, the width
      // becomes 700, inc becomes 87.5, and the label gets 525.
      float inc = rect.width / 8;
      rect.width -= inc;
      inc = rect.width / 8;
      rect.width = inc;
      int offset = 0;
      if (isRenderPass) {
         if (GUI.Button(rect , "<" , CheatGui.buttonStyle)) {
            offset = -1;
         }
      }
      rect.x += rect.width;
      rect.width = inc * 6;
      if (isRenderPass) {
         GUIStyle testStyle = new GUIStyle(CheatGui.labelStyle);
         testStyle.alignment = TextAnchor.MiddleCenter;
         testStyle.fontStyle = FontStyle.Bold;
         GUI.Label(rect , selectedPackage.name , testStyle);
      }
      rect.x += rect.width;
      rect.width = inc;
      if (isRenderPass) {
         if (GUI.Button(rect , ">" , CheatGui.buttonStyle)) {
            offset = 1;
         }
      }

      // The offset is -1, 0 or +1 and is passed through WrapIndex with the package count.
      selectedLevelPackage = (selectedLevelPackage + offset).WrapIndex(packages.Count);

      rect = cursor.Allocate(CheatGui.lineHeight);
      rect.width /= 2;
      // These two buttons are drawn and checked on every pass, not only the render pass. They mark
      // or clear NORMAL completion for the whole package.
      if (GUI.Button(rect , "All Unlocked" , CheatGui.buttonStyle)) {
         foreach (var target in selectedPackage.targets) {
            TargetProfile.instance.SetTargetDone(target , SerializedLevel.Mode.NORMAL);
            StatisticsProfile.instance.UpdateHighesSucceededLevel(target);
         }
      }
      float inc2 = rect.width;
      // Moving both edges by the half width shifts the rect into the right half and keeps its
      // size.
      rect.xMin += inc2;
      rect.xMax += inc2;

      if (GUI.Button(rect , "All Locked" , CheatGui.buttonStyle)) {
         foreach (var target in selectedPackage.targets) {
            TargetProfile.instance.SetTargetNotDone(target);
         }
      }
      foreach (var target in selectedPackage.targets) {
         cursor.Indent(10);
         rect = cursor.Allocate(CheatGui.lineHeight);
         rect.width /= 2;
         if (isRenderPass) {
            string pre = string.Empty;
            LevelTargetInfo targetInfo = target as LevelTargetInfo;
            if (targetInfo != null) {
               pre = targetInfo.id + " ";
            }
            GUI.Label(rect , pre + target.name , CheatGui.labelStyle);
         }
         inc2 = rect.width;
         rect.xMin += inc2;
         rect.xMax += inc2;
         // 0 = not done, 1 = done in NORMAL only, 2 = done in HARD too; HARD only counts when
         // NORMAL is done.
         int state = target.IsTargetDone(SerializedLevel.Mode.NORMAL) ? (target.IsTargetDone(SerializedLevel.Mode.HARD) ? 2 : 1) : 0;
         if (isRenderPass) {
            if (GUI.Button(rect , (state == 0 ? "Undone" : (state == 1 ? "Done" : "Expert")))) {
               // Each click advances Undone to Done to Expert and then back to Undone.
               state = (state + 1) % 3;
               if (state == 0)
                  TargetProfile.instance.SetTargetNotDone(target);
               else {
                  // Relies on state 1 and 2 matching the NORMAL and HARD enum values.
                  TargetProfile.instance.SetTargetDone(target , (SerializedLevel.Mode)state);
                  StatisticsProfile.instance.UpdateHighesSucceededLevel(target);
               }
            }
         }
         cursor.Indent(-10);
      }
      return cursor;
   }
}
