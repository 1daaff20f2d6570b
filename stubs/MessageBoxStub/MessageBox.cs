// Stand-in for the WPF MessageBox (System.Windows), which Mono does not have: TalmeDex alone
// references it, and it writes the caption and the text to standard error instead of showing them.
namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Show(messageBoxText, "");
        }

        public static void Show(string messageBoxText, string caption)
        {
            Console.Error.WriteLine("[" + caption + "] " + messageBoxText);
        }
    }
}
