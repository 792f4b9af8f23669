/// <summary>
/// Allocates 560 bytes of unmanaged memory, initializes a scroll context there from four edge
/// coordinates and keeps the pointer; the methods pass it to native calls that check for a handle
/// and show or hide.
/// </summary>
public class NativeRectangle
{
    private unsafe ScrollContext* context;

    public unsafe NativeRectangle(int left, int top, int right, int bottom)
    {
        void* memory = Module.@new(560u);
        bool constructed = false;
        ScrollContext* created;
        try
        {
            if (memory != null)
            {
                created = Module.InitializeScrollContext(memory, left, top, right, bottom);
            }
            else
            {
                // A failed allocation leaves the context null.
                created = null;
            }
            // Set only once initialization returns, so the finally block frees the memory only if
            // InitializeScrollContext throws.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Module.delete(memory);
            }
        }
        context = created;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public unsafe bool IsEnabled()
    {
        return Module.HasHandle(context);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public unsafe bool SetEnabled([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool enabled)
    {
        return Module.Show(context, enabled);
    }
}
