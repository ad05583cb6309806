/*
 * Lets the user pick a new cursor color in a modal color dialog. The cursor changes only when the
 * dialog closes with OK, so cancelling keeps the old color.
 */
using System;

using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using System.Windows.Forms;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class ChangeCursorColorAction : IActionBaseExt<CursorData>
    {
            public void Execute(CursorData cursor)
            {
                ColorDialog dialog = new ColorDialog();

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    cursor.Color = dialog.Color;
                }
            }

            public void Execute()
            {
                throw new NotSupportedException();
            }
    }
}
