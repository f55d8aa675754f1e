using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxtaZa
{
    /// <summary>
    /// One picked entity with what Get_Ent_Selected reads of it.
    /// </summary>
    public class EntInfo
    {
        public ObjectId id;
        public Handle handle;
        public string layer;
        public Extents3d hop;
        public string type;
        public Point3d position;
        public string name;
        public Dictionary<string, string> attributes;
        public Dictionary<string, string> hiddenAttributes;
        public Curve curve;
        public short colorIndex;
        public Polyline pl;
        public Polyline3d pl3d;
        public Point3d startPoint;
        public Point3d endPoint;
        public List<Point3d> listVertex;
        public string textString;
        public Face face;
        public MText mtext;
    }

    /// <summary>
    /// One node of the surface tree, kept as a list in the drawing under Hk_key.SYVENIX_TreeNode_BeMat.
    /// </summary>
    public class TreeNodeData
    {
        public string NodeId { get; set; }
        public string ParentId { get; set; }
        public string Text { get; set; }
        public string NodeType { get; set; }
        public int Order { get; set; }
        public bool IsHidden { get; set; }
        public HashSet<string> EntityHandles { get; set; }

        public TreeNodeData()
        {
            EntityHandles = new HashSet<string>();
        }
    }

    /// <summary>
    /// Volume of one grid cell, kept in the cell block's Xrecord.
    /// </summary>
    public class CellData
    {
        public string TenLoDat { get; set; }
        public string Name { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
        public double DH { get; set; }
        public double Area { get; set; }
        public double Volume { get; set; }
    }

    /// <summary>
    /// Levels at one grid node, kept in the node block's Xrecord.
    /// </summary>
    public class NodeData
    {
        public string TenLoDat { get; set; }
        public List<string> listCellName { get; set; } = new List<string>();
        public double zTN { get; set; }
        public double zTK { get; set; }
    }

    /// <summary>
    /// One grid cell (polygon), kept in the cell polyline's Xrecord.
    /// </summary>
    public class DaGiac
    {
        public int Row { get; set; }
        public int Col { get; set; }
        public double Width_nguyenBan { get; set; }
        public double Height_nguyenBan { get; set; }
        public int NumberVertex { get; set; }
        public string Cell_Name { get; set; }
        public double Area { get; set; }
        public string TenLoDat { get; set; }
        public Point3d TrongTam { get; set; }

        [JsonIgnore] public ObjectId Id { get; set; }
        [JsonIgnore] public string Handle { get; set; }
        [JsonIgnore] public List<Point3d> Vertices { get; set; }
    }

    /// <summary>
    /// A cell ticked in the volume list.
    /// </summary>
    public class CheckedCellData
    {
        public string TenLoDat { get; set; }
        public string TenO { get; set; }
    }
}
