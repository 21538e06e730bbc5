namespace PandA.Controls;

/// <summary>
/// A NumericUpDown whose mouse wheel moves the value by ScrollIncrement for each notch, and whose
/// value can be read and set as an int.
/// </summary>
internal class ExtendedNumericUpDown : NumericUpDown
{
  internal decimal ScrollIncrement { get; set; } = 1;

  internal int ValueAsInt
  {
    get => (int)Value;
    set => Value = value;
  }

  protected override void OnMouseWheel(MouseEventArgs e)
  {
    if (e is HandledMouseEventArgs handled) handled.Handled = true;
    var value = Value + ScrollIncrement * (e.Delta / SystemInformation.MouseWheelScrollDelta);
    Value = Math.Max(Minimum, Math.Min(Maximum, value));
  }
}
