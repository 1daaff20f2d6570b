/*
 * Registers the LISP function TalmeDexCalculateLists, which shows a modal progress dialog built
 * from the LISP arguments and hands that dialog's argsOut buffer back to the LISP caller.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;

namespace TalmeDex
{
   public class Commands
   {
      [LispFunction("TalmeDexCalculateLists")]
      public ResultBuffer hwList(ResultBuffer args)
      {
         System.Diagnostics.Trace.WriteLine("Start", "Lanrerex");
         ProgressBarAdjustment progressDialog = new ProgressBarAdjustment(args);
         System.Windows.Forms.Application.DoEvents();
         // ShowDialog blocks until the dialog closes, so argsOut reflects whatever the dialog set
         // by then.
         progressDialog.ShowDialog();
         System.Diagnostics.Trace.WriteLine("End", "Lanrerex");
         System.Windows.Forms.Application.DoEvents();
         progressDialog.Dispose();
         return progressDialog.argsOut;
      }
   }
}
