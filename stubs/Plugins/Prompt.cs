// Stand-in for the phone's screen and touch, shared by the plugin stand-ins and the host:
// a dialog prints to standard output and reads its answer as one line of standard input.
using System;

namespace Jalvalia.Stubs
{
    public static class Prompt
    {
        static readonly object Gate = new object();

        /// <summary>
        /// True while a loading mask covers the screen, which takes no touches then.
        /// </summary>
        public static bool Masked { get; set; }

        /// <summary>
        /// Prints the text and returns the next line of input, or null at the end of input.
        /// </summary>
        public static string Ask(string text)
        {
            lock (Gate)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
                return Console.In.ReadLine();
            }
        }

        public static void Show(string text)
        {
            lock (Gate)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
            }
        }

        /// <summary>
        /// Lists the choices and returns the one the answer names, by its text or its number;
        /// any other answer, or the end of input, takes the cancel choice.
        /// </summary>
        public static string Choose(string title, string cancel, params string[] choices)
        {
            var text = "[choose] " + title;
            for (int i = 0; i < choices.Length; i++)
                text += $"\n  {i + 1}. {choices[i]}";
            if (!string.IsNullOrEmpty(cancel))
                text += "\n  (cancel: " + cancel + ")";
            var answer = Ask(text)?.Trim();
            if (answer == null)
                return cancel;
            if (int.TryParse(answer, out int number) && number >= 1 && number <= choices.Length)
                return choices[number - 1];
            foreach (var choice in choices)
                if (string.Equals(choice?.Trim(), answer, StringComparison.OrdinalIgnoreCase))
                    return choice;
            return cancel;
        }
    }
}
