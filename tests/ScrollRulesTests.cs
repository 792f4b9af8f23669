/*
 * Builds contexts with InitializeScrollContext and reads and writes their fields by byte offset,
 * checking rectangle clamping, the refit done when a window opens, and the snap and stretch rules
 * of ApplyScrollLimits.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class ScrollRulesTests
{
    static ScrollContext* New(int left, int top, int right, int bottom) => Module.InitializeScrollContext(NativeMemory.AllocZeroed(560), left, top, right, bottom);

    static ref int At(ScrollContext* context, int offset) => ref *(int*)((nint)context + offset);

    /// <summary>
    /// Pins the array so ClampRectToBounds moves it in place as left, top, right, bottom, asserts
    /// that it returns 1, and hands back the moved array.
    /// </summary>
    static int[] Clamp(ScrollContext* context, params int[] rect)
    {
        fixed (int* pointer = rect)
            Assert.Equal(1, Module.ClampRectToBounds(context, (Rect*)pointer));
        return rect;
    }

    [Fact]
    public void ClampRectToBoundsMovesTheRectangleInsideKeepingItsSize()
    {
        ScrollContext* context = New(100, 100, 740, 580);
        // Past the bottom right of 100,100 to 740,580, a 100 by 100 rectangle moves back by 60 and
        // 70 to fit; one past the top left moves forward.
        Assert.Equal(new[] { 640, 480, 740, 580 }, Clamp(context, 700, 550, 800, 650));
        Assert.Equal(new[] { 100, 100, 200, 200 }, Clamp(context, 50, 20, 150, 120));
        // A rectangle larger than the bounds keeps its size and pins to the top left; a null
        // rectangle still returns 1.
        Assert.Equal(new[] { 100, 100, 1100, 1100 }, Clamp(context, 0, 0, 1000, 1000));
        Assert.Equal(1, Module.ClampRectToBounds(context, null));
    }

    [Fact]
    public void OpeningTheWindowFitsTheViewToTheMonitor()
    {
        ScrollContext* inside = New(100, 100, 740, 580);
        Assert.True(Module.OpenWindow(inside));
        // Opening refits: 496 to 508 become 0,0,640,480, and 512 to 524 are the bounds less the
        // monitor origin stored at 544 and 548.
        Assert.Equal((1000, 1000), (At(inside, 488), At(inside, 492)));
        Assert.Equal((0, 0, 640, 480), (At(inside, 496), At(inside, 500), At(inside, 504), At(inside, 508)));
        int originX = At(inside, 544), originY = At(inside, 548);
        Assert.Equal((100 - originX, 100 - originY, 740 - originX, 580 - originY), (At(inside, 512), At(inside, 516), At(inside, 520), At(inside, 524)));

        int monitorRight = At(inside, 552), monitorBottom = At(inside, 556);
        // Centred on the monitor's bottom right corner, so 504 and 508 become 320 and 240, the
        // extent left of and above that corner.
        ScrollContext* pastRight = New(monitorRight - 320, monitorBottom - 240, monitorRight + 320, monitorBottom + 240);
        Assert.True(Module.OpenWindow(pastRight));
        Assert.Equal((320, 240), (At(pastRight, 504), At(pastRight, 508)));
        Assert.Equal((monitorRight - At(pastRight, 544), monitorBottom - At(pastRight, 548)), (At(pastRight, 520), At(pastRight, 524)));

        // Hanging 200 and 100 past the monitor origin, 496 and 500 become 200 and 100, and 512 and
        // 516 are 0.
        ScrollContext* pastLeft = New(originX - 200, originY - 100, originX + 440, originY + 380);
        Assert.True(Module.OpenWindow(pastLeft));
        Assert.Equal((200, 100), (At(pastLeft, 496), At(pastLeft, 500)));
        Assert.Equal((0, 0), (At(pastLeft, 512), At(pastLeft, 516)));

        At(pastRight, 496) = 7; // a refit would set it back to 0
        byte[] before = new Span<byte>(pastRight, 560).ToArray();
        // With wParam 1 the refit returns 0 and leaves all 560 bytes unchanged, the planted 7
        // included.
        Assert.Equal(0, Module.UpdateScrollMetrics(pastRight, (WindowHandle*)At(pastRight, 0), 1U));
        Assert.Equal(before, new Span<byte>(pastRight, 560).ToArray());
    }

    [Fact]
    public void ApplyScrollLimitsSnapsAndStretchesByTheCapabilityFlags()
    {
        ScrollContext* snapped = New(0, 0, 640, 480);
        (At(snapped, 496), At(snapped, 500), At(snapped, 504), At(snapped, 508)) = (11, 0, 603, 480);
        (At(snapped, 512), At(snapped, 516), At(snapped, 520), At(snapped, 524)) = (21, 0, 629, 480);
        (At(snapped, 160), At(snapped, 164), At(snapped, 168), At(snapped, 172)) = (8, 16, 4, 32);
        // Flags 8|2 move only the lefts, 11 to 8 and 21 to 20; 16|4 then move only the rights, 603
        // and 629 both to 608.
        At(snapped, 84) = 8 | 2;
        Module.ApplyScrollLimits(snapped);
        Assert.Equal((8, 603, 20, 629), (At(snapped, 496), At(snapped, 504), At(snapped, 512), At(snapped, 520)));
        At(snapped, 84) = 16 | 4;
        Module.ApplyScrollLimits(snapped);
        Assert.Equal((8, 608, 20, 608), (At(snapped, 496), At(snapped, 504), At(snapped, 512), At(snapped, 520)));

        ScrollContext* stretched = New(0, 0, 640, 480);
        (At(stretched, 504), At(stretched, 508), At(stretched, 520), At(stretched, 524)) = (640, 480, 640, 480);
        (At(stretched, 488), At(stretched, 216), At(stretched, 84)) = (1000, 1500, 16384);
        Module.ApplyScrollLimits(stretched);
        // Here 1501 × 640 / 1000 truncates to 960, plus twice system metric 32; 488 rescales that
        // right by 1000 / 640.
        int right = Module.GetSystemMetrics(32) * 2 + 1501 * 640 / 1000;
        Assert.Equal((right, right * 1000 / 640), (At(stretched, 520), At(stretched, 488)));

        (At(stretched, 520), At(stretched, 488), At(stretched, 220)) = (640, 3000, 1200);
        Module.ApplyScrollLimits(stretched);
        // With 220 at 1200 the division rounds up: (768000 + 999) / 1000 = 768.
        right = Module.GetSystemMetrics(32) * 2 + (1200 * 640 + 999) / 1000;
        Assert.Equal((right, right * 1000 / 640), (At(stretched, 520), At(stretched, 488)));
    }
}
