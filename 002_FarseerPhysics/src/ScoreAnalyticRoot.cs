/*
 * Holds the score accumulated this round, created by its root binding after base setup; AddScore
 * adds to it and ResetScore zeroes it, raising a change only when the value differs.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class ScoreAnalyticRootBinding : RootBinding<ScoreAnalytic>
{
    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        base.SetImmediate(new ScoreAnalytic());
    }
}

public class ScoreAnalytic : DependencyObject
{
    int _scoreThisRound;
    public int ScoreThisRound
    {
        get { return _scoreThisRound; }
        private set
        {
            if (_scoreThisRound == value)
                return;
            _scoreThisRound = value;
            SetChanged();
        }
    }

    public void ResetScore()
    {
        ScoreThisRound = 0;
    }

    public void AddScore(int score)
    {
        ScoreThisRound += score;
    }
}
