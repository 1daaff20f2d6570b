// Uses the library the way a client module would: creates a view model and prints what comes back.
// RegisterViewModel needs WPF, which Mono does not have, so this creates TestViewVM, which sits
// behind the same licence check. Usage: mono ValteviaExample.exe
using System;
using Valtevia.ClientCommon;
using Valtevia.ClientCommon.ViewModel;

namespace ValteviaExample
{
    public static class Program
    {
        public static int Main()
        {
            try
            {
                TestViewVM viewModel = new TestViewVM { Title = "Valtevia" };
                Console.WriteLine("Licensed: view model created, title " + viewModel.Title);
                return 0;
            }
            catch (TypeInitializationException e)
            {
                Console.WriteLine("Refused: " + e.InnerException.Message);
                Console.WriteLine("Hardware ID: " + (ShareAppData.HardwareID ?? "(none)") + ", licence status: " + ShareAppData.LicStatus);
                return 1;
            }
        }
    }
}
