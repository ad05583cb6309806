using System;
using System.ComponentModel;
using W5 = SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
  public partial class GraphicEditorPanel
  {
    #region C'tor, D'tor and Finalize

    private IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    } 

    #endregion

    #region Component Designer generated code

    private void InitializeComponent()
    {
      SuspendLayout();
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      Name = "GraphicEditorPanel";
      Size = new System.Drawing.Size(640, 480);
      Resize += OnResize;
      ResumeLayout(false);
    }

    #endregion
  }

  public class EditGra : W5.EditACT
  {
    private string graPath;

    public override void Load(String path)
    {
      graPath = path;
      base.Load(path);
    }

    public override String GetProgramPath()
    {
      return graPath;
    }

    public override void Undo()
    { 
      var is_modified = IsModified();
      base.Undo();
      if (is_modified)
      {
        if (!CanUndo())
        {
          SetModified(false);
        }
      }
      else
      {
        SetModified(true);
      }
    }
  }
}
