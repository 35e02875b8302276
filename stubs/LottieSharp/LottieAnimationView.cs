// Stand-in for the LottieSharp renderer (not served): draws nothing, but plays the frames of the
// animation it is given (frame rate and range read from the Lottie JSON) on a timer and reports
// each rendered frame.
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Threading;

namespace LottieSharp;

/// <summary>Wraps the reader of a Lottie JSON document.</summary>
public class JsonReader(TextReader reader)
{
    public TextReader Reader { get; } = reader;
}

public class PerformanceTracker
{
    public event EventHandler<FrameRenderedEventArgs>? FrameRendered;

    internal void OnFrameRendered(object sender) => FrameRendered?.Invoke(sender, new FrameRenderedEventArgs());

    public class FrameRenderedEventArgs : EventArgs
    {
    }
}

public class LottieAnimationView : FrameworkElement
{
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromSeconds(1 / 60.0) };
    private int _repeated;

    public LottieAnimationView() => _timer.Tick += (_, _) => NextFrame();

    public bool PerformanceTrackingEnabled { get; set; }

    public PerformanceTracker PerformanceTracker { get; } = new();

    /// <summary>Times the range is played again after the first pass; -1 repeats forever.</summary>
    public int RepeatCount { get; set; }

    public int MinFrame { get; set; }

    public int MaxFrame { get; set; }

    public int Frame { get; set; }

    public bool IsAnimating => _timer.IsEnabled;

    /// <summary>Reads the document synchronously, so callers may block on the task.</summary>
    public Task SetAnimationAsync(JsonReader reader, string cacheKey)
    {
        using var document = JsonDocument.Parse(reader.Reader.ReadToEnd());
        var root = document.RootElement;
        _timer.Interval = TimeSpan.FromSeconds(1 / root.GetProperty("fr").GetDouble());
        SetMinAndMaxFrame((int)root.GetProperty("ip").GetDouble(), (int)root.GetProperty("op").GetDouble());
        Frame = MinFrame;
        return Task.CompletedTask;
    }

    public void SetMinAndMaxFrame(int minFrame, int maxFrame)
    {
        MinFrame = minFrame;
        MaxFrame = maxFrame;
        Frame = Math.Clamp(Frame, minFrame, maxFrame);
    }

    public void PlayAnimation()
    {
        Frame = MinFrame;
        _repeated = 0;
        _timer.Start();
    }

    public void PauseAnimation() => _timer.Stop();

    public void ResumeAnimation() => _timer.Start();

    private void NextFrame()
    {
        if (Frame < MaxFrame)
        {
            Frame++;
        }
        else if (RepeatCount < 0 || _repeated < RepeatCount)
        {
            _repeated++;
            Frame = MinFrame;
        }
        else
        {
            Frame = MaxFrame;
            _timer.Stop();
        }

        if (PerformanceTrackingEnabled)
        {
            PerformanceTracker.OnFrameRendered(this);
        }
    }
}
