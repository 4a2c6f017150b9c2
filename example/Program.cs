// Does the part of the web page that hosts the Silverlight plug-in, which can't be had here: it starts
// the real App through the plug-in stand-in and hands on a user's commands from standard input, one a
// line: click NAME, type NAME TEXT, wait MS (time passes, in real time) and show (the screen as text).
using System;
using System.Windows;
using System.Windows.Controls;
using Boxball;

PluginHost.Start(() => new App());
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    int milliseconds = 0;
    bool done = words.Length > 0 && words[0] switch
    {
        "click" => words.Length == 2 && PluginHost.Click(words[1]),
        "type" => words.Length > 1 && PluginHost.Type(words[1], words.Length > 2 ? words[2] : ""),
        "wait" => words.Length == 2 && int.TryParse(words[1], out milliseconds) && Wait(milliseconds),
        "show" => Show(),
        _ => false,
    };
    if (!done && words.Length > 0)
    {
        Console.WriteLine("cannot: " + line + " (commands: click NAME, type NAME TEXT, wait MS, show; only what shows takes a click)");
    }
}

PluginHost.Close();

static bool Wait(int milliseconds)
{
    PluginHost.Run(TimeSpan.FromMilliseconds(milliseconds), true);
    return true;
}

// Each visible text, button, check box and text box, with the name to click or type into, then each ball.
static bool Show()
{
    foreach (UIElement element in PluginHost.Visible())
    {
        string shown = element switch
        {
            TextBlock block => block.Text,
            CheckBox box => (box.IsChecked == true ? "[x] " : "[ ] ") + box.Content + "  (" + box.Name + ")",
            Button button => "<" + button.Content + ">  (" + button.Name + ")",
            TextBox box => box.Name + ": " + box.Text,
            Ball ball => string.Format("{0} at {1:0},{2:0}: {3}{4}", ball.Name, ball.GetValue(Canvas.LeftProperty), ball.GetValue(Canvas.TopProperty), ball.Role, ball.Bonus ? ", star" : ""),
            _ => "",
        };
        if (shown != "")
        {
            Console.WriteLine(shown);
        }
    }

    Console.WriteLine();
    return true;
}
