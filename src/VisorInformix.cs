using System;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Windows.Forms;

public class VisorInformix : Form {
    private const string DRIVER = "IBM DB2 ODBC DRIVER - C_Users_norvitia_ibm_odbc_cli_32_clidriver";
    private const string HOST = "127.0.0.1";
    private const string PORT = "9089";
    private const string USER = "informix";
    private const string PASS = "<password>";

    private TreeView arbol;
    private DataGridView rejilla;
    private TextBox txtSql;
    private Label lblEstado;
    private Button btnEjecutar;
    private string dbActual = "";

    /// <summary>
    /// Builds the whole layout in code and wires the events: the tree on the left, the SQL box, run
    /// button and grid on the right, and a status label below. The database list loads only when
    /// the form's Load event fires.
    /// </summary>
    public VisorInformix() {
        Text = "Visor Informix - braravik local";
        Width = 1200;
        Height = 750;
        StartPosition = FormStartPosition.CenterScreen;
        Font = new Font("Segoe UI", 9);

        var panel = new SplitContainer { Dock = DockStyle.Fill };
        arbol = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        arbol.AfterSelect += Arbol_AfterSelect;
        // Expanding a node goes through the same handler as selecting it, so a database's tables
        // load whichever way the user opens it.
        arbol.AfterExpand += Arbol_AfterSelect;
        arbol.NodeMouseDoubleClick += Arbol_NodeMouseDoubleClick;
        panel.Panel1.Controls.Add(arbol);

        var derecha = new Panel { Dock = DockStyle.Fill };
        var arriba = new Panel { Dock = DockStyle.Top, Height = 90 };
        txtSql = new TextBox {
            Multiline = true, Dock = DockStyle.Fill,
            Font = new Font("Consolas", 10), ScrollBars = ScrollBars.Vertical,
            Text = "SELECT FIRST 50 * FROM systables WHERE tabtype='T' AND tabid>99"
        };
        btnEjecutar = new Button { Text = "Ejecutar (F5)", Dock = DockStyle.Right, Width = 110 };
        btnEjecutar.Click += (s, e) => EjecutarSql();
        arriba.Controls.Add(txtSql);
        arriba.Controls.Add(btnEjecutar);
        rejilla = new DataGridView {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells,
            RowHeadersVisible = false
        };
        derecha.Controls.Add(rejilla);
        // WinForms docks the control added last first, so the SQL strip takes its top 90 pixels
        // before the grid fills what is left. The status label added at the end takes the bottom
        // edge the same way.
        derecha.Controls.Add(arriba);
        panel.Panel2.Controls.Add(derecha);

        lblEstado = new Label { Dock = DockStyle.Bottom, Height = 24, Text = " Cargando...", TextAlign = ContentAlignment.MiddleLeft };
        Controls.Add(panel);
        panel.SplitterDistance = 320;
        Controls.Add(lblEstado);

        // KeyPreview lets the form see F5 even while the SQL text box has focus.
        KeyPreview = true;
        KeyDown += (s, e) => { if (e.KeyCode == Keys.F5) EjecutarSql(); };
        Load += (s, e) => CargarBases();
    }

    /// <summary>
    /// Every query goes through this connection string. Only the database name varies, so the same
    /// server and credentials reach any database.
    /// </summary>
    private string Cadena(string db) {
        return "DRIVER={" + DRIVER + "};Hostname=" + HOST + ";Port=" + PORT
             + ";Protocol=TCPIP;Database=" + db + ";UID=" + USER + ";PWD=" + PASS + ";";
    }

    /// <summary>
    /// Each call opens its own connection, fills a new table and disposes of everything. Errors are
    /// not caught here, so each caller shows them in the status label. The command timeout is 300
    /// seconds.
    /// </summary>
    private DataTable Consulta(string db, string sql) {
        var dt = new DataTable();
        using (var cn = new OdbcConnection(Cadena(db))) {
            cn.Open();
            using (var cmd = cn.CreateCommand()) {
                cmd.CommandText = sql;
                cmd.CommandTimeout = 300;
                using (var da = new OdbcDataAdapter(cmd)) {
                    da.Fill(dt);
                }
            }
        }
        return dt;
    }

    private void CargarBases() {
        try {
            arbol.BeginUpdate();
            arbol.Nodes.Clear();
            // Lists databases from the sysmaster catalog, leaving out the four listed system
            // databases.
            var dt = Consulta("sysmaster",
                "SELECT name FROM sysmaster:sysdatabases WHERE name NOT IN ('sysmaster','sysutils','sysuser','sysadmin') ORDER BY name");
            foreach (DataRow r in dt.Rows) {
                var nodo = new TreeNode(r["name"].ToString().Trim());
                nodo.Tag = "DB";
                // The dummy child makes the expand arrow appear before any tables are loaded.
                // Arbol_AfterSelect recognizes it by its text and replaces it.
                nodo.Nodes.Add(new TreeNode("(cargando...)"));
                arbol.Nodes.Add(nodo);
            }
            arbol.EndUpdate();
            lblEstado.Text = " " + dt.Rows.Count + " bases de datos. Despliega una para ver sus tablas.";
        } catch (Exception ex) {
            lblEstado.Text = " ERROR: " + ex.Message;
            MessageBox.Show(this, ex.Message, "Error al listar bases", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void Arbol_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e) {
        var nodo = e.Node;
        if (nodo.Tag == null || nodo.Tag.ToString() != "TABLA") return;
        // Table nodes sit directly under root database nodes, so Parent.Parent is null and the
        // parent's text gives the database name.
        var padre = nodo.Parent.Parent != null ? nodo.Parent.Parent.Text : nodo.Parent.Text;
        // Double-clicking a table also makes its database the target for the SQL box.
        dbActual = padre;
        MostrarTabla(padre, nodo.Text);
    }

    private void Arbol_AfterSelect(object sender, TreeViewEventArgs e) {
        var nodo = e.Node;
        if (nodo.Tag == null) return;
        if (nodo.Tag.ToString() == "DB") {
            // When this runs because a node was expanded rather than selected, the current
            // database stays the same.
            if (nodo == arbol.SelectedNode) dbActual = nodo.Text;
            // Tables load only while the lone placeholder is present. Later expands reuse the
            // loaded children, and a failed load leaves the node empty.
            if (nodo.Nodes.Count == 1 && nodo.Nodes[0].Text == "(cargando...)") {
                nodo.Nodes.Clear();
                try {
                    var dt = Consulta(nodo.Text,
                        "SELECT tabname FROM systables WHERE tabtype='T' AND tabid>99 ORDER BY tabname");
                    foreach (DataRow r in dt.Rows) {
                        var hijo = new TreeNode(r["tabname"].ToString().Trim());
                        hijo.Tag = "TABLA";
                        nodo.Nodes.Add(hijo);
                    }
                    lblEstado.Text = " " + nodo.Text + ": " + dt.Rows.Count + " tablas";
                } catch (Exception ex) {
                    lblEstado.Text = " ERROR: " + ex.Message;
                }
            }
            nodo.Expand();
        }
    }

    private void MostrarTabla(string db, string tabla) {
        try {
            // The table name is inserted into the query text, and FIRST 200 caps the rows shown in
            // the grid.
            rejilla.DataSource = Consulta(db, "SELECT FIRST 200 * FROM " + tabla);
            lblEstado.Text = " " + db + "." + tabla + "  (max. 200 filas)";
        } catch (Exception ex) {
            lblEstado.Text = " ERROR: " + ex.Message;
            MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void EjecutarSql() {
        // dbActual stays empty until a database node is selected or a table is double-clicked.
        if (string.IsNullOrEmpty(dbActual)) {
            lblEstado.Text = " Selecciona primero una base de datos en el arbol.";
            return;
        }
        try {
            var dt = Consulta(dbActual, txtSql.Text);
            rejilla.DataSource = dt;
            lblEstado.Text = " " + dbActual + ": " + dt.Rows.Count + " fila(s)";
        } catch (Exception ex) {
            lblEstado.Text = " ERROR: " + ex.Message;
            MessageBox.Show(this, ex.Message, "Error SQL", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Windows Forms needs the single-threaded apartment on its UI thread.
    /// </summary>
    [STAThread]
    public static void Main() {
        Application.EnableVisualStyles();
        Application.Run(new VisorInformix());
    }
}
