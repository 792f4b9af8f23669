/*
 * Wraps Win32, C runtime and OverlayWnd.dll exports and works on raw native structures by byte
 * offset: string buffers, a resource table and a scroll context. The string helpers share one
 * layout: the int at +24 is a capacity, +20 the length, and +4 holds either the inline text or,
 * once capacity reaches 16, a heap pointer that is released with delete. The scroll helpers form a
 * chain: UpdateScrollMetrics resets the source span, ComputeClientBounds fills the client
 * rectangle, a per-mille scale is derived from the two, and ApplyScrollLimits clamps and snaps the
 * result. Show and the handle helpers manage a window handle kept in the context's first four
 * bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module {
	// --- Externs ---

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int memcmp(void* p0, void* p1, uint p2);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern uint strlen(sbyte* p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void* memmove(void* p0, void* p1, uint p2);

	[DllImport("KERNEL32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int LoadStringA(InstanceHandle* p0, uint p1, sbyte* p2, int p3);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void delete(void* p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void* @new(uint p0);

	/// <summary>
	/// Bound to export bo. CompareSubstring calls it when the requested offset lies past the
	/// string's length.
	/// </summary>
	[DllImport("OverlayWnd.dll", EntryPoint = "bo", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void ThrowOutOfRange(NativeHandle* p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void _CxxThrowException(void* p0, ThrowInfo* p1);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int __CxxDetectRethrow(void* p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("OverlayWnd.dll", EntryPoint = "bp", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void DestroyExceptionObject(NativeHandle* p0);

	[DllImport("OverlayWnd.dll", EntryPoint = "bq", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void FreeBlock(BlockPointer* p0);

	[DllImport("OverlayWnd.dll", EntryPoint = "br", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void DeallocateRaw(void* p0);

	/// <summary>
	/// This and GetBlockHeader both bind entry point bs and differ only in how many arguments they
	/// push.
	/// </summary>
	[DllImport("OverlayWnd.dll", EntryPoint = "bs", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	[SpecialName]
	public static unsafe extern BlockPointer* CreateBlock(BlockPointer* p0, BlockPointer* p1);

	[DllImport("OverlayWnd.dll", EntryPoint = "bs", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	[SpecialName]
	public static unsafe extern BlockPointer* GetBlockHeader(BlockPointer* p0);

	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int RegCloseKey(RegistryKey* p0);

	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int RegQueryValueExA(RegistryKey* p0, sbyte* p1, uint* p2, uint* p3, byte* p4, uint* p5);

	[DllImport("ADVAPI32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int RegOpenKeyExA(RegistryKey* p0, sbyte* p1, uint p2, uint p3, RegistryKey** p4);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int DestroyWindow(WindowHandle* p0);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int OffsetRect(Rect* p0, int p1, int p2);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int MapWindowPoints(WindowHandle* p0, WindowHandle* p1, Point* p2, uint p3);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int GetClientRect(WindowHandle* p0, Rect* p1);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int IntersectRect(Rect* p0, Rect* p1, Rect* p2);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int GetMonitorInfoA(MonitorHandle* p0, MonitorInfo* p1);

	[DllImport("DDRAW.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int DirectDrawCreate(GuidStruct* p0, DirectDrawObject** p1, ComPointer* p2);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static extern int GetSystemMetrics(int p0);

	[DllImport("GDI32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int BitBlt(DeviceContext* p0, int p1, int p2, int p3, int p4, DeviceContext* p5, int p6, int p7, uint p8);

	[DllImport("GDI32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int DeleteObject(void* p0);

	[DllImport("GDI32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int DeleteDC(DeviceContext* p0);

	[DllImport("GDI32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void* SelectObject(DeviceContext* p0, void* p1);

	[DllImport("GDI32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern DeviceContext* CreateCompatibleDC(DeviceContext* p0);

	[DllImport("GDI32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int GetObjectA(void* p0, int p1, void* p2);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern void* LoadImageA(InstanceHandle* p0, sbyte* p1, uint p2, int p3, int p4, uint p5);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int UpdateWindow(WindowHandle* p0);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int InvalidateRect(WindowHandle* p0, Rect* p1, int p2);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int IsIconic(WindowHandle* p0);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int EndPaint(WindowHandle* p0, PaintStruct* p1);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern DeviceContext* BeginPaint(WindowHandle* p0, PaintStruct* p1);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int DefWindowProcA(WindowHandle* p0, uint p1, uint p2, int p3);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int GetWindowLongA(WindowHandle* p0, int p1);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int SetWindowLongA(WindowHandle* p0, int p1, int p2);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern WindowHandle* CreateWindowExA(uint p0, sbyte* p1, sbyte* p2, uint p3, int p4, int p5, int p6, int p7, WindowHandle* p8, MenuHandle* p9, InstanceHandle* p10, void* p11);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern MonitorHandle* MonitorFromRect(Rect* p0, uint p1);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int AdjustWindowRect(Rect* p0, uint p1, int p2);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern ushort RegisterClassExA(WindowClassEx* p0);

	[DllImport("GDI32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern BrushHandle* CreateSolidBrush(uint p0);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern CursorHandle* LoadCursorA(InstanceHandle* p0, sbyte* p1);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern CursorHandle* LoadIconA(InstanceHandle* p0, sbyte* p1);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int GetClassInfoA(InstanceHandle* p0, sbyte* p1, WindowClassInfo* p2);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int ShowWindow(WindowHandle* p0, int p1);

	[DllImport("USER32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int SendMessageA(WindowHandle* p0, uint p1, uint p2, int p3);

	[DllImport("GDI32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern uint SetPixel(DeviceContext* p0, int p1, int p2, uint p3);

	[DllImport("GDI32.dll", SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern uint GetPixel(DeviceContext* p0, int p1, int p2);

	[DllImport("OverlayWnd.dll", EntryPoint = "bt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity, PreserveSig]
	public static unsafe extern int CopyBlock(void* p0, uint p1, void* p2);

	// --- Method definitions ---

	public static unsafe void DoNothing(void* first, void* second)
	{
	}

	/// <summary>
	/// Returns the text of the string buffer that starts 12 bytes into the holder. It reads through
	/// GetCString, so both inline and heap storage work.
	/// </summary>
	public static unsafe sbyte* GetWrappedText(StringHolder* holder)
	{
		return GetCString((StringBuffer*)((nint)holder + 12));
	}

	public static unsafe void ClearStringField(StringField* field)
	{
		// Frees +4 only when the capacity is 16 or more, because below that the bytes at +4 are
		// the inline text itself. It then writes the empty state: capacity 15, length 0 and a
		// terminator at +4.
		if (16U <= *(uint*)((nint)field + 24))
			delete(*(void**)((nint)field + 4));
		*(int*)((nint)field + 24) = 15;
		*(int*)((nint)field + 20) = 0;
		*(sbyte*)((nint)field + 4) = 0;
	}

	public static unsafe int LoadResourceString(ResourceTable* table, uint id, sbyte* buffer, int bufferSize)
	{
		int length = 0;
		// A null buffer returns 0 without calling LoadStringA. Otherwise the id is shifted by the
		// base at table+48 and loaded from the instance handle at table+4. For example, base 1000
		// and id 5 load string 1005.
		if (buffer != null)
			length = LoadStringA(*(InstanceHandle**)((nint)table + 4), (uint)*(int*)((nint)table + 48) + id, buffer, bufferSize);
		return length;
	}

	[SpecialName]
	public static unsafe StringBuffer* AssignFromCString(StringBuffer* str, sbyte* text)
	{
		*(int*)((nint)str + 24) = 15;
		*(int*)((nint)str + 20) = 0;
		*(sbyte*)((nint)str + 4) = 0;
		// The buffer was first set to the empty inline state, so AssignChars starts from length 0
		// and copies exactly strlen(text) bytes, not counting the terminator.
		uint length = strlen(text);
		AssignChars(str, text, length);
		return str;
	}

	public static unsafe void ResetString(StringBuffer* str)
	{
		// Uses the same teardown as ClearStringField. Heap text is freed when the capacity is 16
		// or more, and the buffer is left as an empty inline string that is still usable.
		if (16U <= *(uint*)((nint)str + 24))
			delete(*(void**)((nint)str + 4));
		*(int*)((nint)str + 24) = 15;
		*(int*)((nint)str + 20) = 0;
		*(sbyte*)((nint)str + 4) = 0;
	}

	public static unsafe void ReleaseHolder(StringWrapper* wrapper)
	{
		DestroyWrapper(wrapper);
	}

	public static unsafe sbyte* GetCString(StringBuffer* str)
	{
		nint text;
		// A capacity of 16 or more means +4 holds a pointer to heap text. Otherwise the characters
		// start at +4 itself, so the returned pointer may point inside str and stays valid only
		// while str does.
		if (16U <= *(uint*)((nint)str + 24))
			text = (nint)(*(void**)((nint)str + 4));
		else
			text = (nint)str + 4;
		return (sbyte*)text;
	}

	public static unsafe void ClearString(StringBuffer* str, [MarshalAs(UnmanagedType.U1)] bool freeMemory)
	{
		// With freeMemory false nothing is freed, but the header is reset anyway, so afterwards
		// str no longer refers to any heap text.
		if (freeMemory && 16U <= *(uint*)((nint)str + 24))
			delete(*(void**)((nint)str + 4));
		*(int*)((nint)str + 24) = 15;
		*(int*)((nint)str + 20) = 0;
		*(sbyte*)((nint)str + 4) = 0;
	}

	public static unsafe void ClearEmbeddedString(EmbeddedString* owner)
	{
		// The string lives 8 bytes into the owner. It is torn down with the same capacity check as
		// ResetString.
		EmbeddedString* inner = (EmbeddedString*)((nint)owner + 8);
		if (16U <= *(uint*)((nint)inner + 24))
			delete(*(void**)((nint)inner + 4));
		*(int*)((nint)inner + 24) = 15;
		*(int*)((nint)inner + 20) = 0;
		*(sbyte*)((nint)inner + 4) = 0;
	}

	public static unsafe int CompareSubstring(StringBuffer* str, uint offset, uint count, sbyte* other, uint otherLength)
	{
		// An offset equal to the length is allowed and compares as an empty range. Only an offset
		// beyond the length goes to ThrowOutOfRange.
		if ((uint)*(int*)((nint)str + 20) < offset)
			ThrowOutOfRange((NativeHandle*)str);
		int result;
		uint compareLength;
		// Clips count to the characters left after offset. For example, length 10, offset 7 and
		// count 5 give count 3.
		uint available = (uint)*(int*)((nint)str + 20) - offset;
		if (available < count)
			count = available;
		if (count != 0U)
		{
			// memcmp covers only the shorter of the two ranges. Any difference in those bytes
			// decides the result at once.
			if (count < otherLength)
				compareLength = count;
			else
				compareLength = otherLength;
			nint data;
			if (16U <= *(uint*)((nint)str + 24))
				data = (nint)(*(void**)((nint)str + 4));
			else
				data = (nint)str + 4;
			// Data is read from the inline or heap storage, chosen by the same capacity test as
			// GetCString, then advanced by offset.
			int difference = memcmp((void*)(data + (int)offset), other, compareLength);
			if (difference != 0)
				return difference;
		}
		// When the shared bytes match, or count is 0, the shorter side orders first. For example,
		// 3 equal bytes against otherLength 4 give -1.
		if (count < otherLength)
			result = -1;
		else if (count != otherLength)
			result = 1;
		else
			result = 0;
		return result;
	}

	public static unsafe int HandleInstanceEvent(void* module, uint reason, void* reserved)
	{
		// Only reason 1 records the module as CurrentInstance. Every reason returns 1.
		if (reason == 1U)
			CurrentInstance = (InstanceHandle*)module;
		return 1;
	}

	public static unsafe void DestroyWindowIfValid(ScrollContext* context)
	{
		// The first four bytes of the context are read as a 32-bit window handle, and zero means
		// no window.
		uint handle = *(uint*)context;
		if (handle != 0U)
			DestroyWindow((WindowHandle*)handle);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool HasHandle(ScrollContext* context)
	{
		return *(uint*)context != 0U;
	}

	/// <summary>
	/// Hiding sends WM_CLOSE (16) to the window if one exists and returns true. Showing opens the
	/// window when there is none and returns whether one was made; otherwise it returns true and
	/// does nothing.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool Show(ScrollContext* context, [MarshalAs(UnmanagedType.U1)] bool visible)
	{
		if (!visible)
		{
			uint handle = *(uint*)context;
			if (handle != 0U)
				SendMessageA((WindowHandle*)handle, 16U, 0U, 0);
			return true;
		}
		if (!HasHandle(context))
			return OpenWindow(context);
		return true;
	}

	public static unsafe int ClampRectToBounds(ScrollContext* context, Rect* rect)
	{
		if (rect != null)
		{
			int boundTop;
			int top;
			int boundLeft;
			int left;
			int boundBottom;
			int bottom;
			int boundRight;
			// Each overflowing edge shifts the whole rectangle back inside the bounds at
			// +528..+540 (left, top, right, bottom), so its size is kept. For example, with bounds
			// 0..100, a rectangle 90..130 becomes 60..100.
			int right = *(int*)((nint)rect + 8);
			boundRight = *(int*)((nint)context + 536);
			if (right > boundRight)
			{
				*(int*)rect = *(int*)rect + (boundRight - right);
				*(int*)((nint)rect + 8) = *(int*)((nint)context + 536);
			}
			bottom = *(int*)((nint)rect + 12);
			boundBottom = *(int*)((nint)context + 540);
			if (bottom > boundBottom)
			{
				*(int*)((nint)rect + 4) = *(int*)((nint)rect + 4) + (boundBottom - bottom);
				*(int*)((nint)rect + 12) = *(int*)((nint)context + 540);
			}
			// Left and top are corrected after right and bottom, so a rectangle larger than the
			// bounds ends up aligned to the left/top bound and overhangs on the right/bottom. A
			// null rect is ignored, and the result is 1 either way.
			left = *(int*)rect;
			boundLeft = *(int*)((nint)context + 528);
			if (left < boundLeft)
			{
				*(int*)((nint)rect + 8) = *(int*)((nint)rect + 8) + (boundLeft - left);
				*(int*)rect = *(int*)((nint)context + 528);
			}
			top = *(int*)((nint)rect + 4);
			boundTop = *(int*)((nint)context + 532);
			if (top < boundTop)
			{
				*(int*)((nint)rect + 12) = *(int*)((nint)rect + 12) + (boundTop - top);
				*(int*)((nint)rect + 4) = *(int*)((nint)context + 532);
			}
		}
		return 1;
	}

	public static unsafe int UpdateScrollMetrics(ScrollContext* context, WindowHandle* window, uint mode)
	{
		// Mode 1 leaves every field untouched. Any other mode resets the source span to (0, 0,
		// width at +480, height at +484). The result is always 0.
		if (mode != 1U)
		{
			*(int*)((nint)context + 496) = 0;
			*(int*)((nint)context + 504) = *(int*)((nint)context + 480);
			*(int*)((nint)context + 500) = 0;
			*(int*)((nint)context + 508) = *(int*)((nint)context + 484);
			// The client bounds must be filled before the scale is derived from them. The scale at
			// +488/+492 is client size times 1000 divided by source span, so an 800-pixel client
			// over a 400-unit source gives 2000. The source span must be non-zero.
			ComputeClientBounds(context, window);
			*(int*)((nint)context + 488) = (*(int*)((nint)context + 520) - *(int*)((nint)context + 512)) * 1000 / (*(int*)((nint)context + 504) - *(int*)((nint)context + 496));
			*(int*)((nint)context + 492) = (*(int*)((nint)context + 524) - *(int*)((nint)context + 516)) * 1000 / (*(int*)((nint)context + 508) - *(int*)((nint)context + 500));
			// The limits run last because they both read and overwrite the scale and edges set
			// just above.
			ApplyScrollLimits(context);
		}
		return 0;
	}

	public static unsafe int RefreshScrollLayout(ScrollContext* context)
	{
		RecalculateLayout(context);
		return 0;
	}

	public static unsafe void ComputeClientBounds(ScrollContext* context, WindowHandle* window)
	{
		// The client rectangle is stored at +512 and converted to screen coordinates through the
		// desktop (null target). It is then made relative to the origin held at +544/+548.
		Rect* bounds = (Rect*)((nint)context + 512);
		GetClientRect(window, bounds);
		MapWindowPoints(window, null, (Point*)bounds, 2U);
		OffsetRect(bounds, -(*(int*)((nint)context + 544)), -(*(int*)((nint)context + 548)));
	}

	public static unsafe void ApplyScrollLimits(ScrollContext* context)
	{
		// With flag 16384 set and a non-zero minimum at +216, a scale below the minimum widens the
		// client right edge. For a source width of 400 and a minimum of 1500, the right edge
		// becomes left + 600 + twice system metric 32, since 1501*400/1000 truncates to 600.
		if ((*(int*)((nint)context + 84) & 16384) != 0)
		{
			uint minScale = *(uint*)((nint)context + 216);
			if (minScale != 0U && (uint)*(int*)((nint)context + 488) < minScale)
				*(int*)((nint)context + 520) = GetSystemMetrics(32) * 2 + (int)((uint)((*(int*)((nint)context + 216) + 1) * *(int*)((nint)context + 480)) / 1000U) + *(int*)((nint)context + 512);
		}
		// The maximum check uses the same flag and rounds up by adding 999 before dividing. For a
		// maximum of 1500 and width 401, (601500+999)/1000 gives 602.
		if ((*(int*)((nint)context + 84) & 16384) != 0)
		{
			uint maxScale = *(uint*)((nint)context + 220);
			if (maxScale != 0U && (uint)*(int*)((nint)context + 488) > maxScale)
				*(int*)((nint)context + 520) = GetSystemMetrics(32) * 2 + (int)((uint)(*(int*)((nint)context + 220) * *(int*)((nint)context + 480) + 999) / 1000U) + *(int*)((nint)context + 512);
		}
		int right = *(int*)((nint)context + 520);
		int left = *(int*)((nint)context + 512);
		// Both scales are recomputed from the possibly changed right edge. The edge clamps below
		// reuse these values.
		int scaleX = (right - left) * 1000 / (*(int*)((nint)context + 504) - *(int*)((nint)context + 496));
		*(int*)((nint)context + 488) = scaleX;
		int bottom = *(int*)((nint)context + 524);
		int top = *(int*)((nint)context + 516);
		int scaleY = (bottom - top) * 1000 / (*(int*)((nint)context + 508) - *(int*)((nint)context + 500));
		*(int*)((nint)context + 492) = scaleY;
		// A negative client left is cut to 0, and the hidden part is charged to the source start.
		// For left -50 at scale 2000, the source left becomes 50000/2000 = 25.
		if (left < 0)
		{
			*(int*)((nint)context + 496) = (int)((uint)(left * -1000) / (uint)scaleX);
			*(int*)((nint)context + 512) = 0;
		}
		int limitRight = *(int*)((nint)context + 552);
		int originX = *(int*)((nint)context + 544);
		int maxRight = limitRight - originX;
		// The right edge may not pass the limit at +552 taken relative to originX. For a limit of
		// 1000, origin 0, right 1100 and scale 2000, the source right becomes 400 - 100*1000/2000
		// = 350 and the right edge becomes 1000.
		if (right > maxRight)
		{
			*(int*)((nint)context + 504) = *(int*)((nint)context + 480) - (int)((uint)((originX - limitRight + right) * 1000) / (uint)*(int*)((nint)context + 488));
			*(int*)((nint)context + 520) = maxRight;
		}
		int limitBottom = *(int*)((nint)context + 556);
		int originY = *(int*)((nint)context + 548);
		int maxBottom = limitBottom - originY;
		// Bottom is handled like right, using the limit at +556, originY and the vertical scale.
		if (bottom > maxBottom)
		{
			*(int*)((nint)context + 508) = *(int*)((nint)context + 484) - (int)((uint)((originY - limitBottom + bottom) * 1000) / (uint)scaleY);
			*(int*)((nint)context + 524) = maxBottom;
		}
		// A negative top is handled like left, using the vertical scale at +492.
		if (top < 0)
		{
			*(int*)((nint)context + 500) = (int)((uint)(top * -1000) / (uint)*(int*)((nint)context + 492));
			*(int*)((nint)context + 516) = 0;
		}
		uint flags = *(uint*)((nint)context + 84);
		// Flags 8, 16, 2 and 4 snap the source left, source right, client left and client right
		// edges to their step sizes. With a power-of-two step, adding half the step and masking
		// rounds to the nearest multiple: step 8 and value 13 give 17 & -8 = 16.
		if ((flags & 8U) != 0U)
		{
			uint sourceLeftStep = *(uint*)((nint)context + 160);
			if (sourceLeftStep != 0U)
				*(int*)((nint)context + 496) = ((int)sourceLeftStep >>> 1) + *(int*)((nint)context + 496) & -(int)sourceLeftStep;
		}
		if ((flags & 16U) != 0U)
		{
			uint sourceRightStep = *(uint*)((nint)context + 164);
			if (sourceRightStep != 0U)
				*(int*)((nint)context + 504) = ((int)sourceRightStep >>> 1) + *(int*)((nint)context + 504) & -(int)sourceRightStep;
		}
		if ((flags & 2U) != 0U)
		{
			uint leftStep = *(uint*)((nint)context + 168);
			if (leftStep != 0U)
				*(int*)((nint)context + 512) = ((int)leftStep >>> 1) + *(int*)((nint)context + 512) & -(int)leftStep;
		}
		if ((flags & 4U) != 0U)
		{
			uint rightStep = *(uint*)((nint)context + 172);
			// The client right edge is only masked, without the half-step bias, so it rounds down.
			// For example, 523 with step 8 becomes 520.
			if (rightStep != 0U)
				*(int*)((nint)context + 520) = *(int*)((nint)context + 520) & -(int)rightStep;
		}
	}
}
