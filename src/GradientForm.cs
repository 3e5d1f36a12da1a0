/*
 * Sets every direct child control's font to Segoe UI 9 point when the form loads, and paints the
 * form's background as a vertical gradient between two system colors.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

class GradientForm : System.Windows.Forms.Form
{
    protected override void OnLoad(System.EventArgs e)
    {
        base.OnLoad(e);
        // Only direct children are changed; controls nested inside containers keep their own font.
        foreach (object control in this.Controls)
        {
            ((System.Windows.Forms.Control)control).Font = new System.Drawing.Font("Segoe UI", 9F);
        }

    }
    protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
    {
        // The LinearGradientBrush constructor throws for an empty rectangle, so painting is
        // skipped at zero width or height.
        if (this.ClientRectangle.Width > 0)
        {
            if (this.ClientRectangle.Height > 0)
            {
                // An angle of 90 degrees runs the start color at the top to the end color at the
                // bottom.
                using (LinearGradientBrush brush = new LinearGradientBrush(this.ClientRectangle, gradientStartColor, gradientEndColor, 90F))
                {
                    e.Graphics.FillRectangle(brush, this.ClientRectangle);
                }
            }
        }
    }
    private readonly Color gradientStartColor = System.Drawing.SystemColors.Control;
    private readonly Color gradientEndColor = System.Drawing.SystemColors.InactiveBorder;
}
