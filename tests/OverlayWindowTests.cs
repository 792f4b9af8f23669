/*
 * Each wrapper starts closed, reports success for opening and for closing, and its state query
 * follows each call.
 */
using Matrox.PowerDesk;
using Xunit;

// The window manager's stand-in keeps one table of windows, so tests do not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class OverlayWindowTests
{
    [Fact]
    public void OverlayWindowManagerShowsAndHides()
    {
        var manager = new OverlayWindowManager(100, 100, 740, 580);
        Assert.False(manager.IsVisible());
        Assert.True(manager.Show(true));
        Assert.True(manager.IsVisible());
        // Closing returns true, the same as opening, rather than the new state.
        Assert.True(manager.Show(false));
        Assert.False(manager.IsVisible());
    }

    [Fact]
    public void NativeRectangleEnablesAndDisables()
    {
        var rectangle = new NativeRectangle(100, 100, 740, 580);
        Assert.False(rectangle.IsEnabled());
        Assert.True(rectangle.SetEnabled(true));
        Assert.True(rectangle.IsEnabled());
        Assert.True(rectangle.SetEnabled(false));
        Assert.False(rectangle.IsEnabled());
    }
}
