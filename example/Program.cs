using System;
using Matrox.PowerDesk;

// Usage: left top right bottom. For each class, prints whether the overlay window is open before,
// after Show(true) twice and after Show(false) twice.
int left = int.Parse(args[0]), top = int.Parse(args[1]), right = int.Parse(args[2]), bottom = int.Parse(args[3]);

var manager = new OverlayWindowManager(left, top, right, bottom);
Print("OverlayWindowManager", manager.IsVisible, manager.Show);
var rectangle = new NativeRectangle(left, top, right, bottom);
Print("NativeRectangle", rectangle.IsEnabled, rectangle.SetEnabled);

static void Print(string name, Func<bool> isOpen, Func<bool, bool> show)
{
    Console.Write(name + ": " + isOpen());
    foreach (bool visible in new[] { true, true, false, false })
    {
        show(visible);
        Console.Write(", " + isOpen());
    }
    Console.WriteLine();
}
