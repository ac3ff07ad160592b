/*
 * Hosts one inner control at the container's top-left corner and sets its width and height to the
 * container's whenever the container is resized.
 */
using System;
using System.Windows.Forms;

public class TelsalinControlContainer : ContainerControl {
    private Control Inner;

    private void resize_inner(object sender, EventArgs e) {
        Inner.Width = this.Width;
        Inner.Height = this.Height;
    }

    public TelsalinControlContainer(Control inner) {
        bool ok = false;
        try {
            Inner = inner;
            this.Resize += resize_inner;

            Inner.Left = Inner.Top = 0;
            Controls.Add(inner);

            ok = true;
        }
        finally {
            // When any setup step throws, ok is still false, so the half-built container is
            // disposed before the exception leaves the constructor.
            if (!ok) {
                base.Dispose(true);
            }
        }
    }
}
