using UnityEngine;
using TordeRel.Math;

/// <summary>
/// Keeps a short history of touch positions so that, on release, a position the finger rested on
/// for a while can replace the last sample, which may have slipped onto a neighbouring grid cell.
/// </summary>
public class FingerTouchUpFixer {
  private const bool useFixedFingerUpPosition = true;

  private const int historyMaxSize = 32;

  //we do not regard fingers which are placed longer on the first position
  private const float ignoreTimeFrame = 0.08f;

  //we log only every x seconds
  private const float historyMinTimeBetweenFrames = 0.0322580645f;

  private const float minimumTimeOnLastPosition = 0.25f;

  //we iterat over the history starting from this position and jump backwards 
  private int historyStartPos;
  //the size of the list from startpos to the last entry
  private int historyCurrentSize;

  private struct InputLogData {
    public Vector2 touchPos;
    public Vector2 gridPos;
    public double time;
  }

  //array inside an circular buffer 
  private InputLogData[] _touchHistory = new InputLogData[historyMaxSize];

  private double lastTouchTime;

  public void RestartHistory() {
    historyStartPos = 0;
    historyCurrentSize = 0;
    lastTouchTime = 0;
  }

  public void AddToHistoryWithTimeCheck(Vector2 touchPos, Vector2 gridPos) {
    double time = SystemTime.timeSinceLaunch;
    // Samples are throttled by wall time, so time differences in the history reflect the real pace
    // of the finger and not the frame rate.
    if (time - lastTouchTime < historyMinTimeBetweenFrames) {
      return;
    }
    lastTouchTime = time;

    AddToHistory(touchPos, gridPos, time);
  }

  private void AddToHistory(Vector2 touchPos, Vector2 gridPos, double time) {
    _touchHistory[historyStartPos].touchPos = touchPos;
    _touchHistory[historyStartPos].gridPos = gridPos;
    _touchHistory[historyStartPos].time = time;
    // historyStartPos is the next slot to write, so the newest entry sits at historyStartPos - 1;
    // once the buffer is full, the oldest entry is overwritten.
    historyStartPos = (historyStartPos + 1) % historyMaxSize;
    if (historyCurrentSize < historyMaxSize) {
      historyCurrentSize++;
    }
  }

  private InputLogData GetHistory(int pos) {
    if (pos < 0) {
      pos = 0;
    }
    if (pos >= historyMaxSize) {
      pos = historyMaxSize - 1;
    }

    // Positions beyond the stored size are clamped to the oldest entry; an empty history returns
    // zero values.
    if (pos >= historyCurrentSize) {
      if (historyCurrentSize == 0) {
        InputLogData value;
        value.gridPos = Vector3.zero;
        value.touchPos = Vector3.zero;
        value.time = 0;
        return value;
      }
      pos = historyCurrentSize - 1;
    }

    // pos 0 is the newest entry; for example, start 3, pos 1 gives array index 1.
    int arrayPos = (historyStartPos - 1 - pos + historyMaxSize) % historyMaxSize;

    return _touchHistory[arrayPos];
  }

  public Vector2 GetFingerUpPositionFromHistory(Vector2 fallbackTouchPosition) {
    // With fewer than two samples there is nothing to compare, so the fallback is used.
    if (historyCurrentSize < 2) {
      return fallbackTouchPosition;
    }


    InputLogData lastEntry = GetHistory(0);

    //find position in history when the finger not moved for a longer time 
    int index = 1;
    for (; index < historyCurrentSize; index++) {
      double t = lastEntry.time - GetHistory(index).time;
      if (t > ignoreTimeFrame) {
        break;
      }
    }

    InputLogData prevPoint = GetHistory(index - 1);
    InputLogData newPoint = GetHistory(index);

    double firstPointStayTime = newPoint.time - prevPoint.time;

    for (int j = index + 1; j < historyCurrentSize; j++) {
      // check if the gridposition has changed to find out how long the
      // finger hovering on the last position
      InputLogData nextPoint = GetHistory(j);
      if (!IsSameGridPos(newPoint.gridPos, nextPoint.gridPos)) {
        break;
      }
      // This is the time the finger has rested on newPoint's cell, measured back from the sample
      // just after the cut.
      firstPointStayTime = prevPoint.time - nextPoint.time;
    }

    bool stayedLongTime = firstPointStayTime > minimumTimeOnLastPosition;

    // The correction applies only when the finger rested long enough and the final sample ended up
    // in a different grid cell.
    if (stayedLongTime && !IsSameGridPos(lastEntry.gridPos, newPoint.gridPos)) {
      Debug.Log("Fixing finger touch up position");
      return newPoint.touchPos;
    }
    return fallbackTouchPosition;
  }

  private bool IsSameGridPos(Vector2 gridPos1, Vector2 gridPos2) {
    return (Vector2Helper.Approximates(gridPos1, gridPos2));
  }
}
