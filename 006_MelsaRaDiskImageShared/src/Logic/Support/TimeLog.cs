/*
 * Tracks elapsed time for a copy and estimates the remaining time from two callbacks that report
 * bytes copied and total bytes. Start checks both callbacks and restarts the stopwatch, Stop and
 * Continue pause and resume it without a reset, and EstimateRemainingTime averages the latest
 * estimates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MelsaRa.DiskImage.Shared.Logic.Support;

public class TimeLog
{
    public Func<long> GetByteCopiedCallback { get; set; }
    public Func<long> GetTotalBytesToBeCopiedCallback { get; set; }

    private Stopwatch Stopwatch = new Stopwatch();
    /// <summary>
    /// Holds up to MaxMeasurements recent remaining-time estimates in milliseconds; the oldest is
    /// dropped when an eleventh is added.
    /// </summary>
    private Queue<double> progressMeasurements = new Queue<double>();
    private TimeSpan? LastEstimateRemainingTime;

    private const int MaxMeasurements = 10;
    /// <summary>
    /// Estimates are withheld until more than this percentage of the bytes has been copied.
    /// </summary>
    private const double PercentageThresholdToReturnResult = 2.0;

    public long DurationInSeconds
    {
        get
        {
            return (long)Stopwatch.Elapsed.TotalSeconds;
        }
    }
    
    public TimeSpan Elapsed
    {
        get { return Stopwatch.Elapsed; }
    }

    public TimeLog()
    {
        Reset();
    }

    private void Reset()
    {
        Stopwatch?.Reset();
    }

    public void Start()
    {
        if (GetByteCopiedCallback == null)
        {
            // Both callbacks are checked here, and EstimateRemainingTime reads both.
            throw new Exception("GetByteCopiedCallback must not be null");
        }

        if (GetTotalBytesToBeCopiedCallback == null)
        {
            throw new Exception("GetTotalBytesToBeCopiedCallback must not be null");
        }

        Reset();
        Stopwatch?.Start();
    }

    public TimeSpan? EstimateRemainingTime
    {
        get
        {
            double? percentage = null;

            // The bytes copied are turned into a percentage of the total bytes, with 100 meaning done.
            var progress = GetByteCopiedCallback?.Invoke();
            var total = GetTotalBytesToBeCopiedCallback?.Invoke();

			if (progress != null && total != null)
            {
                percentage = progress.Value * 100.0 / total.Value;

                if (percentage >= 100)
                {
                    return TimeSpan.Zero;
                }

                var duration = Stopwatch.Elapsed.TotalMilliseconds;
                // Progress is assumed to be linear. At 25 percent after 60000 ms the rate is
                // 25/60000 percent per ms, so the remaining 75 percent takes 180000 ms.
                var percentagePerMs = percentage.Value / duration;

                // A zero rate, as at the very start, adds no measurement and keeps the last
                // estimate.
                if (percentagePerMs > 0)
                {
                    double estimateRemainingTimeInMs = (100 - percentage.Value) / percentagePerMs;

                    // Store the new measurment in a queue
                    progressMeasurements.Enqueue(estimateRemainingTimeInMs);

                    if (progressMeasurements.Count > MaxMeasurements)
                    {
                        progressMeasurements.Dequeue();
                    }

                    var averageRemainingTime = progressMeasurements.Average();

                    LastEstimateRemainingTime = TimeSpan.FromMilliseconds(averageRemainingTime);
                }
            }

            // A null percentage compares false, so null is returned whenever either callback
            // yields null.
            return percentage > PercentageThresholdToReturnResult ? LastEstimateRemainingTime : null;
        }
    }

    public void Stop()
    {
        Stopwatch?.Stop();
    }

    public void Continue()
    {
        Stopwatch?.Start();
    }
}
