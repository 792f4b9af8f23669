/*
 * Wraps a native scroll context held in a block of COM task memory. The constructor allocates the
 * block, has Module.InitializeScrollContext build the context in it and keeps the returned
 * pointer. IsVisible and Show pass that pointer to Module calls and return their results.
 */
using System;
using System.Runtime.InteropServices;

namespace Matrox.PowerDesk
{
	public class OverlayWindowManager
	{
		public unsafe OverlayWindowManager(int left, int top, int right, int bottom)
		{
            // InitializeScrollContext gets only the pointer, not this length.
            int overlayWindowSize = 560;

            IntPtr memIntPtr = Marshal.AllocCoTaskMem(overlayWindowSize);
            bool constructed = false;
            ScrollContext* overlayWindow;

            try
            {
                if (memIntPtr != IntPtr.Zero)
                {
                    //create an overlay window 
                    overlayWindow = Module.InitializeScrollContext((void*)memIntPtr, left, top, right, bottom);
                }
                else
                {
                    // The null pointer is stored, and IsVisible and Show pass it on to Module
                    // unchanged.
                    overlayWindow = null;
                }
                constructed = true;
            }
            finally
            {
                // Runs only when InitializeScrollContext threw, so a partly built object never
                // keeps its memory.
                if (!constructed && memIntPtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(memIntPtr);
                    memIntPtr = IntPtr.Zero;
                }
            }

            m_poOverlayWnd = overlayWindow;
		}

		/// <summary>
		/// U1 marshals the bool as a single byte.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsVisible()
		{
			return Module.HasHandle( m_poOverlayWnd);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Show([MarshalAs(UnmanagedType.U1)] bool visible)
		{
            return Module.Show(m_poOverlayWnd, visible);
		}

		private unsafe ScrollContext* m_poOverlayWnd;              // the overlay window object
	}
}
