/*
 * Sizes a fixed dialog in its constructor and does all its work in OnShown. There it passes itself
 * to MatrixCalcMain, so the calculation can set the bar's maximum, its value and the label text
 * while it runs on the UI thread.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace TalmeDex
{
   /// <summary>
   /// The progress dialog of the adjustment: once shown, it runs MatrixCalc on the Lisp
   /// arguments, keeps the result in argsOut and closes itself.
   /// </summary>
   public class ProgressBarAdjustment : Form
   {
      public ResultBuffer argsOut;
      private ResultBuffer argsIn;
      private ProgressBar progressBar = new ProgressBar();
      private Label label = new Label();

      public ProgressBarAdjustment(ResultBuffer args)
      {
         argsIn = args;
         Text = "Adjustment";
         Width = 320;
         Height = 110;
         FormBorderStyle = FormBorderStyle.FixedDialog;
         StartPosition = FormStartPosition.CenterScreen;
         progressBar.SetBounds(10, 10, 285, 20);
         label.SetBounds(10, 40, 285, 20);
         Controls.Add(progressBar);
         Controls.Add(label);
      }

      public int ProgressBarValue
      {
         // Refresh repaints at once, because the calculation holds the UI thread and queued paints
         // would not run until it ends.
         set { progressBar.Value = value; progressBar.Refresh(); }
         get { return progressBar.Value; }
      }

      public int ProgressBarMaximum
      {
         set { progressBar.Maximum = value; }
      }

      public string LabelText
      {
         set { label.Text = value; label.Refresh(); }
      }

      protected override void OnShown(EventArgs e)
      {
         base.OnShown(e);
         // argsOut stays null until this call returns, and the form closes only afterwards.
         argsOut = new MatrixCalc().MatrixCalcMain(argsIn, this);
         Close();
      }
   }
}
