using System.Runtime.InteropServices;
using System.Security;

internal partial class Module {
	// --- Externs ---

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern nint SetWindowLongPtrA(WindowHandle* p0, int p1, nint p2);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern nint GetWindowLongPtrA(WindowHandle* p0, int p1);

	// --- Fields ---

	public static unsafe InstanceHandle* CurrentInstance;

	// --- Method definitions ---

	/// <summary>
	/// Loading the module counts as DLL_PROCESS_ATTACH, once.
	/// </summary>
	static unsafe Module()
	{
		HandleInstanceEvent((void*)Marshal.GetHINSTANCE(typeof(Module).Module), 1U, null);
	}

	/// <summary>
	/// Assigns length characters of text in the layout that GetCString reads. A length past the
	/// capacity takes a heap buffer of length + 1, copied before any earlier one is freed, so text
	/// may point into the string itself.
	/// </summary>
	public static unsafe void AssignChars(StringBuffer* str, sbyte* text, uint length)
	{
		uint capacity = *(uint*)((nint)str + 24);
		if (capacity < length)
		{
			void* buffer = @new(length + 1U);
			memmove(buffer, text, length);
			if (16U <= capacity)
				delete(*(void**)((nint)str + 4));
			*(void**)((nint)str + 4) = buffer;
			*(uint*)((nint)str + 24) = length;
		}
		else
			memmove(GetCString(str), text, length);
		*(int*)((nint)str + 20) = (int)length;
		*(GetCString(str) + length) = 0;
	}

	/// <summary>
	/// Releases the wrapped string at +12, the one GetWrappedText reads.
	/// </summary>
	public static unsafe void DestroyWrapper(StringWrapper* wrapper)
	{
		ResetString((StringBuffer*)((nint)wrapper + 12));
	}

	/// <summary>
	/// Clears the 560 bytes, then records the bounds at 528 to 540, the full source size at 480
	/// and 484, and the rectangle of the nearest monitor at 544 to 556.
	/// </summary>
	public static unsafe ScrollContext* InitializeScrollContext(void* memory, int left, int top, int right, int bottom)
	{
		ScrollContext* context = (ScrollContext*)memory;
		NativeMemory.Clear(memory, 560);
		*(int*)((nint)context + 528) = left;
		*(int*)((nint)context + 532) = top;
		*(int*)((nint)context + 536) = right;
		*(int*)((nint)context + 540) = bottom;
		*(int*)((nint)context + 480) = right - left;
		*(int*)((nint)context + 484) = bottom - top;
		MonitorInfo info = default;
		info.cbSize = (uint)sizeof(MonitorInfo);
		// 2 is MONITOR_DEFAULTTONEAREST.
		GetMonitorInfoA(MonitorFromRect((Rect*)((nint)context + 528), 2U), &info);
		*(int*)((nint)context + 544) = info.monitorLeft;
		*(int*)((nint)context + 548) = info.monitorTop;
		*(int*)((nint)context + 552) = info.monitorRight;
		*(int*)((nint)context + 556) = info.monitorBottom;
		return context;
	}

	/// <summary>
	/// Opens the window over the bounds and shows it; the first show sends WM_SIZE and WM_MOVE,
	/// which fit the view. Registering the class again fails harmlessly. Returns whether a window
	/// was made.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool OpenWindow(ScrollContext* context)
	{
		fixed (byte* className = "OverlayWindow"u8)
		{
			WindowClassEx windowClass = default;
			windowClass.cbSize = (uint)sizeof(WindowClassEx);
			windowClass.lpfnWndProc = &WindowProcedure;
			windowClass.hInstance = CurrentInstance;
			windowClass.lpszClassName = (sbyte*)className;
			RegisterClassExA(&windowClass);
			// 0xCF0000 is WS_OVERLAPPEDWINDOW.
			WindowHandle* window = CreateWindowExA(0U, (sbyte*)className, (sbyte*)className, 0xCF0000U, *(int*)((nint)context + 528), *(int*)((nint)context + 532), *(int*)((nint)context + 536) - *(int*)((nint)context + 528), *(int*)((nint)context + 540) - *(int*)((nint)context + 532), null, null, CurrentInstance, null);
			if (window == null)
				return false;
			// -21 is GWLP_USERDATA, where the window procedure finds the context.
			SetWindowLongPtrA(window, -21, (nint)context);
			*(uint*)context = (uint)window;
			ShowWindow(window, 5);
			return true;
		}
	}

	/// <summary>
	/// WM_MOVE (3) and WM_SIZE (5) refit the view, WM_MOVING (0x216) keeps the window inside its
	/// bounds, WM_CLOSE (16) destroys the window and WM_DESTROY (2) clears the handle at offset 0.
	/// </summary>
	[UnmanagedCallersOnly]
	public static unsafe nint WindowProcedure(WindowHandle* window, uint message, nuint wParam, nint lParam)
	{
		ScrollContext* context = (ScrollContext*)GetWindowLongPtrA(window, -21);
		switch (message)
		{
			case 3U:
				return RefreshScrollLayout(context);
			case 5U:
				return UpdateScrollMetrics(context, window, (uint)wParam);
			case 0x216U:
				return ClampRectToBounds(context, (Rect*)lParam);
			case 16U:
				DestroyWindowIfValid(context);
				return 0;
			case 2U:
				*(uint*)context = 0U;
				return 0;
		}
		return DefWindowProcA(window, message, (uint)wParam, (int)lParam);
	}

	/// <summary>
	/// Refits as WM_SIZE does, for the window at offset 0.
	/// </summary>
	public static unsafe void RecalculateLayout(ScrollContext* context)
	{
		UpdateScrollMetrics(context, (WindowHandle*)*(uint*)context, 0U);
	}
}
