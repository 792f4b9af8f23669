// Native types that Module reaches through pointers. Their fields are read and written at byte
// offsets, so all but the two that Module fills on the stack stay empty.

internal struct InstanceHandle { }
internal struct NativeHandle { }
internal struct ThrowInfo { }
internal struct BlockPointer { }
internal struct RegistryKey { }
internal struct WindowHandle { }
internal struct Rect { }
internal struct Point { }
internal struct MonitorHandle { }
internal struct GuidStruct { }
internal struct DirectDrawObject { }
internal struct ComPointer { }
internal struct DeviceContext { }
internal struct PaintStruct { }
internal struct MenuHandle { }
internal struct BrushHandle { }
internal struct CursorHandle { }
internal struct WindowClassInfo { }
internal struct StringHolder { }
internal struct StringField { }
internal struct ResourceTable { }
internal struct StringBuffer { }
internal struct StringWrapper { }
internal struct EmbeddedString { }
internal struct ScrollContext { }

/// <summary>
/// MONITORINFO: the monitor and work rectangles as left, top, right, bottom; 40 bytes.
/// </summary>
internal struct MonitorInfo
{
	public uint cbSize;
	public int monitorLeft, monitorTop, monitorRight, monitorBottom;
	public int workLeft, workTop, workRight, workBottom;
	public uint dwFlags;
}

/// <summary>
/// WNDCLASSEXA. Handles and pointers are pointer-sized, so on 64-bit the offsets are not the
/// 32-bit ones.
/// </summary>
internal unsafe struct WindowClassEx
{
	public uint cbSize;
	public uint style;
	public delegate* unmanaged<WindowHandle*, uint, nuint, nint, nint> lpfnWndProc;
	public int cbClsExtra;
	public int cbWndExtra;
	public InstanceHandle* hInstance;
	public CursorHandle* hIcon;
	public CursorHandle* hCursor;
	public BrushHandle* hbrBackground;
	public sbyte* lpszMenuName;
	public sbyte* lpszClassName;
	public CursorHandle* hIconSm;
}
