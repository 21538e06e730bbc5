/*
 * Debounces text changes: each edit restarts one shared timer, and the first tick after the last
 * edit raises the delayed event.
 */
namespace PandA.Controls;

/// <summary>
/// A TextBox that also raises DelayedTextChanged once typing has stopped for
/// DelayedTextChangedTimeout milliseconds.
/// </summary>
internal class CustomTextBox : TextBox
{
  /// <summary>
  /// The interval is 500 ms until DelayedTextChangedTimeout is set.
  /// </summary>
  private readonly Timer timer = new() { Interval = 500 };

  internal event EventHandler DelayedTextChanged;

  internal int DelayedTextChangedTimeout
  {
    get => timer.Interval;
    set => timer.Interval = value;
  }

  internal CustomTextBox() : base()
  {
    timer.Tick += (sender, e) =>
    {
      // Stopping here makes each pause raise the event once, not once per interval.
      timer.Stop();
      DelayedTextChanged?.Invoke(this, EventArgs.Empty);
    };
  }

  protected override void OnTextChanged(EventArgs e)
  {
    base.OnTextChanged(e);
    // Stop followed by Start restarts the countdown from zero.
    timer.Stop();
    timer.Start();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing) timer.Dispose();
    base.Dispose(disposing);
  }
}
