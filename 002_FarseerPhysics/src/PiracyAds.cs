/*
 * Decides whether in-game ads are enabled. Outside a demo, and when the feature is on and ads are
 * not already disabled, ads are switched off, the piracy detector is awaited, and ads are switched
 * back on and initialised only for a NotPirated result. An optional time window, parsed from two
 * strings, skips this check and leaves ads disabled.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using TordeRel;
using UnityEngine;
using System.Globalization;

/// <summary>
/// This class works with the PiracyDetector and notifies the GameAdProvider in case the
/// installation is not devided as piracy
/// </summary>
public class PiracyAds : InitializationBehaviour
{
    public bool enablePiracyAds;
    PiracyDetector piracyDetector;
    Configuration configuration;
    GameAdProvider gameAds;

    public bool useDontDisplayTimeFrame = false;
    public string dontDisplayFromDate;
    public string dontDisplayToDate;

    DateTime _dontDisplayFromDate;
    DateTime _dontDisplayToDate;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out gameAds),
            GetService(out configuration)
            );

        // In any other case this component leaves the ads untouched.
        if (enablePiracyAds && !configuration.demoVersion && !gameAds.disabled)
        {
            // Disabled before waiting for the detector, so ads stay off unless the NotPirated
            // check passes.
            gameAds.disabled = true;

            yield return WaitAll(
                GetService(out piracyDetector)
                );

            // UTC is compared with dates parsed using AdjustToUniversal, so both sides are in the
            // same time zone.
            var nowDate = DateTime.UtcNow;

            if (useDontDisplayTimeFrame)
            {
            _dontDisplayFromDate = ParseDate(dontDisplayFromDate);
            _dontDisplayToDate = ParseDate(dontDisplayToDate);
            }

            // An empty "to" string yields the minimum date, so the window never matches; an empty
            // "from" string makes it start at the earliest time.
            if (useDontDisplayTimeFrame && nowDate >= _dontDisplayFromDate && nowDate <= _dontDisplayToDate)
            {
                Debug.Log("Skip piracy ads due to time frame");
            }
            else
            {
            CheckForPiracyAndEnableAds();
        }
    }
    }


    DateTime ParseDate(string txt)
    {
        // Tick 0 is DateTime.MinValue, returned for empty input.
        DateTime result = new DateTime(0);
        if(string.IsNullOrEmpty(txt))
        {
            return result;
        }

        // On failure TryParse also leaves result at DateTime.MinValue, so the error is logged and
        // the minimum date used.
        if (!DateTime.TryParse(txt, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AdjustToUniversal, out result))
        {
            Debug.LogError("Can not parse date: " + txt);
        }

        return result;
    }

    void CheckForPiracyAndEnableAds()
    {
        // Ads are enabled only for a NotPirated result; any other state leaves them disabled.
        if (piracyDetector.state == PiracyDetector.DetectionState.NotPirated)
        {
            EnableAds();
        }
    }

    void EnableAds()
    {
        gameAds.disabled = false;
        gameAds.Initialize();
    }
}
