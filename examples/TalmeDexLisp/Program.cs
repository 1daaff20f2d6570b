// Does the CAD host's part and no more: reads a file of Lisp arguments, calls the plug-in's Lisp
// function TalmeDexCalculateLists the way the host does, and prints the list that comes back.
// Usage: mono TalmeDexLisp.exe <arguments file>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace TalmeDexLisp
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ResultBuffer arguments = Read(File.ReadAllText(args[0]));
            MethodInfo function = Assembly.Load("TalmeDex").GetTypes()
                .SelectMany(t => t.GetMethods())
                .Single(m => m.GetCustomAttribute<LispFunctionAttribute>()?.GlobalName == "TalmeDexCalculateLists");
            object plugin = Activator.CreateInstance(function.DeclaringType);
            ResultBuffer result = (ResultBuffer)function.Invoke(plugin, new object[] { arguments });
            Console.WriteLine(Write(result));
            return 0;
        }

        /// <summary>
        /// Text in double quotes is Text, a number with a decimal point Real, a whole number Int16,
        /// parentheses ListBegin and ListEnd; ';' starts a comment that runs to the end of the line.
        /// </summary>
        public static ResultBuffer Read(string text)
        {
            ResultBuffer buffer = new ResultBuffer();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == ';')
                    while (i < text.Length && text[i] != '\n') i++;
                else if (c == '(')
                    buffer.Add(new TypedValue((int)LispDataType.ListBegin, -1));
                else if (c == ')')
                    buffer.Add(new TypedValue((int)LispDataType.ListEnd, -1));
                else if (c == '"')
                {
                    int end = text.IndexOf('"', i + 1);
                    buffer.Add(new TypedValue((int)LispDataType.Text, text.Substring(i + 1, end - i - 1)));
                    i = end;
                }
                else if (!char.IsWhiteSpace(c))
                {
                    int start = i;
                    while (i + 1 < text.Length && "();\"".IndexOf(text[i + 1]) < 0 && !char.IsWhiteSpace(text[i + 1])) i++;
                    string number = text.Substring(start, i - start + 1);
                    if (number.Contains("."))
                        buffer.Add(new TypedValue((int)LispDataType.Real, double.Parse(number, CultureInfo.InvariantCulture)));
                    else
                        buffer.Add(new TypedValue((int)LispDataType.Int16, short.Parse(number, CultureInfo.InvariantCulture)));
                }
            }
            return buffer;
        }

        public static string Write(ResultBuffer buffer)
        {
            StringBuilder lisp = new StringBuilder("(");
            foreach (TypedValue value in buffer.AsArray())
            {
                if (value.TypeCode == (int)LispDataType.ListBegin)
                    lisp.Append(lisp.Length > 1 ? "\n(" : "(");
                else if (value.TypeCode == (int)LispDataType.ListEnd)
                    lisp.Append(')');
                else if (value.TypeCode == (int)LispDataType.Text)
                    lisp.Append('"').Append(value.Value).Append("\" ");
                else
                    lisp.Append(string.Format(CultureInfo.InvariantCulture, "{0:0.0#########} ", value.Value));
            }
            return lisp.Replace(" )", ")").Append(')').ToString();
        }
    }
}
