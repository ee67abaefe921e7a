namespace QuaraTro.Controls
{
    /// <summary>
    /// The program's numeric spin box; it adds nothing to the Windows Forms control.
    /// </summary>
    public class NumericUpDown : System.Windows.Forms.NumericUpDown
    {
    }
}
