/*
 * Sets up the form against whichever drawing is active when it is created, and keeps a tree of
 * surfaces and their drawing objects for that drawing. The constructor subscribes document and
 * form events, fills the controls from values saved in the drawing and the registry, tries a
 * remembered login, and then builds the tree. The tree's contents are one list of TreeNodeData
 * saved in the drawing under Hk_key.SYVENIX_TreeNode_BeMat. XayLaiTreeView only reads that list.
 * The two Them… methods read the whole list, change it and write all of it back through the
 * caller's transaction, so their changes persist only if that transaction is committed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace IxtaZa
{
    public partial class Form5 : Form
    {
        private static bool MoForm_lanDau = false;
        private static Point ViTriForm = new Point();
        private static int Radio1_Tag = 0;
        private static int Radio2_Tag = 2;

        // Tài liệu đang mở khi tạo form: mọi thao tác của form làm trên bản vẽ này.
        Document doc;
        Database db;
        Editor ed;
        // true: mật khẩu đang hiện rõ.
        bool hienMatKhau = false;
        /// <summary>
        /// This is true only while the saved value is being put into numericUpDown1 in the
        /// constructor.
        /// </summary>
        bool isProcessingValue = false;

        // Các mục của comboBox5 (xóa đối tượng đã tạo).
        const string Ti_XoaCellNode = "Xóa cao độ nút và khối lượng ô";
        const string Ti_XoaPlCell = "Xóa lưới ô vuông";
        const string Ti_XoaBMTN = "Xóa lưới tam giác bề mặt tự nhiên";
        const string Ti_XoaBMTK = "Xóa lưới tam giác bề mặt thiết kế";

        // Gốc cây: bề mặt tự nhiên (Name "Node0") và bề mặt thiết kế; không lưu trong bản vẽ.
        const string NodeId_GocTuNhien = "Node0";
        const string NodeId_GocThietKe = "Node1";

        public Form5()
        {
            // doc, db and ed are fixed here, so later switching to another drawing does not
            // retarget the form.
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            db = doc.Database;
            ed = doc.Editor;
            InitializeComponent();

            // Each handler subscribed here is removed in Form5_FormClosed, and the two lists must
            // stay paired.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDeactivated += DocumentManager_DocumentToBeDeactivated;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;
            doc.CommandEnded += OnCommandEnded;
            doc.ImpliedSelectionChanged += Doc_ImpliedSelectionChanged;
            FormClosed += Form5_FormClosed;

            // Dữ liệu đã lưu trong bản vẽ
            label9.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_Layers_ChanTaLuy");
            label25.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_DuongBaoTaoLuoiOvuong");
            label26.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_BMTN");
            label27.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_BMTK");
            label29.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_DuongBaoLoThung");
            label31.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_Layer_TaoDuongBaoOVuong");
            label19.Text = CL_Xrecord.LoadStringWithKey("syvenix_type_BMTN");
            label7.Text = LayerNamesDoc.SYVENIX_pttn;
            label14.Text = CL_Xrecord.LoadStringWithKey("duong_dan_list_point_import");
            textBox1.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_LuoiOvuong_SizeCell_X");
            textBox2.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_LuoiOvuong_SizeCell_Y");
            textBox4.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_LuoiOvuong_GocXoay");
            // The value is applied only if it parses and lies within the control's Minimum and
            // Maximum, because setting NumericUpDown.Value out of range throws. Otherwise the
            // designer default stays.
            if (decimal.TryParse(CL_Xrecord.LoadStringWithKey("CoTextTaoDiemImPort"), out decimal coText)
                && coText >= numericUpDown1.Minimum && coText <= numericUpDown1.Maximum)
            {
                isProcessingValue = true;
                numericUpDown1.Value = coText;
                isProcessingValue = false;
            }
            foreach (string layer in CL_Xrecord.LoadStringArrayWithKey("SYVENIX_Layers_BMTN")) listBox1.Items.Add(layer);
            foreach (string layer in CL_Xrecord.LoadStringArrayWithKey("SYVENIX_Layers_BMTK")) listBox2.Items.Add(layer);
            foreach (string lo in CL_Xrecord.LoadStringArrayWithKey("SYVENIX_ListTenLoDat")) comboBox6.Items.Add(lo);
            // Setting SelectedIndex = 0 on an empty ComboBox throws, so comboBox6 is selected only
            // when lots were loaded. The next three combos are assumed to have designer items.
            if (comboBox6.Items.Count > 0) comboBox6.SelectedIndex = 0;
            comboBox2.SelectedIndex = 0;
            comboBox3.SelectedIndex = 0;
            comboBox5.SelectedIndex = 0;

            // Registry
            textBox5.Text = CL_Registry.LoadRegistry("email");
            // Only the text "true", in any letter case, checks the box. Any other stored text
            // leaves it unchecked.
            checkBox4.Checked = CL_Registry.LoadRegistry("nho_dang_nhap").Equals("true", StringComparison.OrdinalIgnoreCase);
            checkBox5.Checked = CL_Registry.LoadRegistry("KhoiDongCungAutocad").Equals("true", StringComparison.OrdinalIgnoreCase);
            khởiĐộngCùngAutocadToolStripMenuItem.Checked = checkBox5.Checked;

            // Ghi nhớ đăng nhập: đăng nhập lại bằng refresh token đã lưu
            if (!SYVENIX_Session.IsLogin && checkBox4.Checked)
            {
                LoginResult r = CL_TaiKhoan.DangNhapTuDongTongQuat(SYVENIX_LoginConfig.Config);
                if (r.ThanhCong)
                {
                    SYVENIX_Session.IsLogin = true;
                    SYVENIX_Session.AccessToken = r.AccessToken;
                    SYVENIX_Session.RefreshToken = r.RefreshToken;
                    SYVENIX_Session.AccessTokenJson = r.AccessTokenJson;
                    SYVENIX_Session.RefreshTokenJson = r.RefreshTokenJson;
                }
            }
            if (SYVENIX_Session.IsLogin) CapNhatUIDaDangNhap();
            else CapNhatUIChuaDangNhap();

            // The tree is built after the controls and the login state are set, and comboBox1 is
            // selected last.
            XayLaiTreeView();
            comboBox1.SelectedIndex = 1;
        }

        private void Form5_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removing the handlers keeps the document manager and the drawing from calling into a
            // form that has been closed.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDeactivated -= DocumentManager_DocumentToBeDeactivated;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed -= DocumentManager_DocumentToBeDestroyed;
            doc.CommandEnded -= OnCommandEnded;
            doc.ImpliedSelectionChanged -= Doc_ImpliedSelectionChanged;
        }

        /// <summary>
        /// Objects the user picks (the pick set) are remembered for OnCommandEnded.
        /// </summary>
        private void Doc_ImpliedSelectionChanged(object sender, EventArgs e)
        {
            // SelectImplied returns the current pick-first set. An empty or cancelled set adds
            // nothing, and ids found earlier are not cleared here.
            PromptSelectionResult res = ed.SelectImplied();
            if (res.Status != PromptStatus.OK || res.Value == null) return;
            foreach (SelectedObject so in res.Value) _selectedIds.Add(so.ObjectId);
        }

        /// <summary>
        /// Rebuilds treeView1 from the TreeNodeData list kept in the drawing; every node's Tag is
        /// its TreeNodeData. Nodes whose parent is gone are not shown.
        /// </summary>
        private void XayLaiTreeView()
        {
            List<TreeNodeData> list;
            // The document is locked because this runs from form code outside an AutoCAD command.
            // The read-only transaction is still committed.
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // A drawing with no saved list yields an empty list, so the two root nodes are
                    // still shown.
                    list = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, Hk_key.SYVENIX_TreeNode_BeMat) ?? new List<TreeNodeData>();
                    tr.Commit();
                }
            }
            treeView1.BeginUpdate();
            treeView1.Nodes.Clear();
            // This map is keyed by NodeId, and a later entry with a repeated NodeId replaces the
            // earlier one.
            Dictionary<string, TreeNode> nodes = new Dictionary<string, TreeNode>();
            TreeNode gocTN = treeView1.Nodes.Add(NodeId_GocTuNhien, "Bề mặt tự nhiên");
            gocTN.Tag = new TreeNodeData { NodeId = NodeId_GocTuNhien, Text = gocTN.Text, NodeType = "BE_MAT_TU_NHIEN_ROOT" };
            TreeNode gocTK = treeView1.Nodes.Add(NodeId_GocThietKe, "Bề mặt thiết kế");
            gocTK.Tag = new TreeNodeData { NodeId = NodeId_GocThietKe, Text = gocTK.Text, NodeType = "BE_MAT_THIET_KE_ROOT" };
            nodes[NodeId_GocTuNhien] = gocTN;
            nodes[NodeId_GocThietKe] = gocTK;
            // The first pass creates every node before any is attached, so a child can find a
            // parent that appears later in the list.
            foreach (TreeNodeData data in list)
            {
                TreeNode tn = new TreeNode(data.Text) { Name = data.NodeId, Tag = data };
                if (data.IsHidden) tn.ForeColor = Color.Red;
                nodes[data.NodeId] = tn;
            }
            // In the second pass, siblings are added in ascending Order. For example, the list
            // [A(parent Node0, Order 1), B(parent A, Order 0)] attaches B to A first, and A
            // reaches Node0 afterwards with B already inside it.
            foreach (TreeNodeData data in list.OrderBy(d => d.Order))
            {
                // A node with a null ParentId, or a ParentId missing from the map, is never
                // attached.
                if (data.ParentId != null && nodes.TryGetValue(data.ParentId, out TreeNode cha))
                    cha.Nodes.Add(nodes[data.NodeId]);
            }
            treeView1.ExpandAll();
            treeView1.EndUpdate();
        }

        /// <summary>
        /// The picked objects of the accepted types become one child node per type of the selected
        /// node, with NodeType = prefix + type (e.g. "Lỗ thủng Polyline").
        /// </summary>
        private void ThemDoiTuongVaoTreeView(Transaction tr, Database db, Editor ed, TreeView treeView, string prefix, List<string> acceptTypes)
        {
            // The selected node must exist and carry a TreeNodeData, because its NodeId becomes
            // the ParentId of the new nodes.
            TreeNode selectedNode = treeView.SelectedNode;
            TreeNodeData cha = selectedNode.Tag as TreeNodeData;
            List<EntInfo> ents = Functions.Get_Ent_Selected(tr, ed);
            List<TreeNodeData> list = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, Hk_key.SYVENIX_TreeNode_BeMat) ?? new List<TreeNodeData>();
            // Numbering starts at the selected node's current child count, so the new nodes sort
            // after its existing children.
            int order = selectedNode.Nodes.Count;
            foreach (string type in acceptTypes)
            {
                // A HashSet of handle strings drops repeated picks of the same object. A type with
                // no picked objects adds no node. For example, types [Polyline, Circle] with three
                // polylines picked give one node, "<prefix>Polyline (3)".
                HashSet<string> handles = new HashSet<string>(ents.Where(ei => ei != null && ei.type == type).Select(ei => ei.handle.ToString()));
                if (handles.Count == 0) continue;
                list.Add(new TreeNodeData
                {
                    Text = $"{prefix}{type} ({handles.Count})",
                    ParentId = cha.NodeId,
                    NodeId = Guid.NewGuid().ToString("N"),
                    Order = order++,
                    NodeType = prefix + type,
                    EntityHandles = handles
                });
            }
            // Only the saved list changes here, and treeView1 shows the new nodes after the next
            // XayLaiTreeView.
            Functions.Dictionary_Xrecord_LuuDuLieuAnVaoNOD_Tong(tr, db, list, Hk_key.SYVENIX_TreeNode_BeMat);
        }

        /// <summary>
        /// Puts what button2 drew into the tree: the natural mesh as a new surface under Node0, a
        /// design mesh or slope-toe line under the design surface named after the lot in comboBox6
        /// (made if missing). The child (TAMGIAC or TALUY) replaces an earlier child of that kind.
        /// </summary>
        private void ThemBeMatVaoTreeView(Transaction tr, bool thietKe, string nodeType, string text, List<ObjectId> ids)
        {
            // With no ids, nothing is read or written.
            if (ids == null || ids.Count == 0) return;
            List<TreeNodeData> list = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, Hk_key.SYVENIX_TreeNode_BeMat) ?? new List<TreeNodeData>();
            string goc = thietKe ? NodeId_GocThietKe : NodeId_GocTuNhien;
            // A natural surface is always new and is numbered from its sibling count: with two
            // existing surfaces under Node0 it becomes "Bề mặt tự nhiên 3". A design surface is
            // looked up by the text in comboBox6 and reused if found.
            string ten = thietKe ? comboBox6.Text : $"Bề mặt tự nhiên {list.Count(d => d.ParentId == goc) + 1}";
            TreeNodeData beMat = thietKe ? list.FirstOrDefault(d => d.ParentId == goc && d.Text == ten) : null;
            if (beMat == null)
            {
                beMat = new TreeNodeData
                {
                    Text = ten,
                    ParentId = goc,
                    NodeId = Guid.NewGuid().ToString("N"),
                    Order = list.Count(d => d.ParentId == goc),
                    NodeType = thietKe ? "BE_MAT_THIET_KE" : "BE_MAT_TU_NHIEN"
                };
                list.Add(beMat);
            }
            // Earlier children of this surface with the same nodeType are dropped first, so each
            // kind keeps a single child.
            list.RemoveAll(d => d.ParentId == beMat.NodeId && d.NodeType == nodeType);
            list.Add(new TreeNodeData
            {
                Text = text,
                ParentId = beMat.NodeId,
                NodeId = Guid.NewGuid().ToString("N"),
                Order = list.Count(d => d.ParentId == beMat.NodeId),
                NodeType = nodeType,
                EntityHandles = new HashSet<string>(ids.Select(id => tr.GetObject(id, OpenMode.ForRead).Handle.ToString()))
            });
            Functions.Dictionary_Xrecord_LuuDuLieuAnVaoNOD_Tong(tr, db, list, Hk_key.SYVENIX_TreeNode_BeMat);
        }
    }
}
