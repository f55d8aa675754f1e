/*
 * Declares local, embedded COM types for part of Excel's object model: border, border collection,
 * cell comment, font, interior and shape interfaces, plus the border index enum. Each interface is
 * an IDispatch interface, so the runtime late-binds every call by its DispId rather than by member
 * order. The Guid and DispId values must therefore stay as Excel defines them. TypeIdentifier
 * marks each type as equivalent to Excel's own interop type, so objects Excel returns can be cast
 * to these types. Only the members declared here can be called; anything else has to be added with
 * Excel's DispId.
 */
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Border is the single-edge object returned by the Borders indexer. Border and Borders are
    /// unrelated interfaces, so one variable cannot hold both even though they share property
    /// DispIds.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("00020854-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface Border
    {
        /// <summary>
        /// Color travels as a VARIANT (UnmanagedType.Struct), so the getter returns a boxed value
        /// that callers must convert. Excel encodes it as red + green×256 + blue×65536, so pure red
        /// is 255 and pure blue is 16711680.
        /// </summary>
        [System.Runtime.InteropServices.DispId(99)]
        object Color
        {
            // InternalCall with PreserveSig leaves the body to the runtime's COM interop, which
            // forwards the call through IDispatch with DispId 99, so there is no managed code to
            // step into.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(99)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(99)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// LineStyle and Weight are also VARIANT-typed objects. Excel's enums for them are not
        /// declared here, so callers pass raw numbers as boxed values.
        /// </summary>
        [System.Runtime.InteropServices.DispId(119)]
        object LineStyle
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(119)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(119)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Weight uses DispId 120 both here and in Borders; a wrong DispId would reach a different
        /// Excel property without any compile-time error.
        /// </summary>
        [System.Runtime.InteropServices.DispId(120)]
        object Weight
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(120)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(120)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }
    }

    /// <summary>
    /// Borders adds an indexer and IEnumerable. For a COM interface, the runtime maps GetEnumerator
    /// to the object's own enumerator, so foreach yields the collection's items as object.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("00020855-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface Borders : System.Collections.IEnumerable
    {
        [System.Runtime.InteropServices.DispId(99)]
        object Color
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(99)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(99)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }

        [System.Runtime.InteropServices.DispId(119)]
        object LineStyle
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(119)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(119)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// DispId 0 makes this the default member, and IndexerName("_Default") names the underlying
        /// property, so C# callers write borders[XlBordersIndex.xlEdgeTop]. The enum is passed as
        /// its int value, so xlEdgeBottom sends 9.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("_Default"), System.Runtime.InteropServices.DispId(0)]
        Border this[[System.Runtime.InteropServices.In] XlBordersIndex Index]
        {
            // This indexer has only a getter. The returned Border is marshalled as an interface
            // pointer wrapped by the runtime.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        [System.Runtime.InteropServices.DispId(120)]
        object Weight
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(120)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(120)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }
    }

    /// <summary>
    /// Comment exposes only Delete and Shape, so other properties of an Excel comment, such as its
    /// text, cannot be reached through this type.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("00024427-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface Comment
    {
        /// <summary>
        /// Delete takes no arguments, returns nothing to C#, and is dispatched by DispId 117.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(117)]
        void Delete();

        /// <summary>
        /// This returns the Shape interface declared below, which has no members. The result can be
        /// held or passed on, but nothing can be called on it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1582)]
        Shape Shape
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(1582)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Font declares Bold, Color, Italic and Name, each a VARIANT-typed object property.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("0002084D-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface Font
    {
        /// <summary>
        /// Bold and Italic are object rather than bool, so a read returns a boxed value that must
        /// be cast before testing.
        /// </summary>
        [System.Runtime.InteropServices.DispId(96)]
        object Bold
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(96)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(96)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// This property shares DispId 99 with Border and Interior and uses the same red +
        /// green×256 + blue×65536 colour number.
        /// </summary>
        [System.Runtime.InteropServices.DispId(99)]
        object Color
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(99)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(99)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }

        [System.Runtime.InteropServices.DispId(101)]
        object Italic
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(101)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(101)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Name holds the font name as a boxed string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(110)]
        object Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(110)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(110)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }
    }

    /// <summary>
    /// Interior exposes only Color, the cell fill colour, set with the same colour number as
    /// Border.Color.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("00020870-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface Interior
    {
        [System.Runtime.InteropServices.DispId(99)]
        object Color
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(99)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Runtime.InteropServices.DispId(99)]
            [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }
    }

    /// <summary>
    /// This interface is empty. It exists so that Comment.Shape has a type with the right Guid for
    /// casts and type equivalence.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("00024439-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface Shape
    {
    }

    /// <summary>
    /// Here TypeIdentifier gives the type library GUID and the full type name, which the runtime
    /// uses to treat this enum as Excel's own XlBordersIndex.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("00020813-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Excel.XlBordersIndex")]
    public enum XlBordersIndex
    {
        /// <summary>
        /// The values start at 5 and numbers 0 to 4 are not members. A cast from any int still
        /// compiles and is passed to the indexer unchanged.
        /// </summary>
        xlDiagonalDown = 5,
        xlDiagonalUp = 6,
        xlEdgeLeft = 7,
        xlEdgeTop = 8,
        xlEdgeBottom = 9,
        xlEdgeRight = 10,
        xlInsideVertical = 11,
        xlInsideHorizontal = 12
    }
}
