/*
 * xUnit tests that drive a VisorInformix form through its controls. Each test gets a newly shown
 * form and locates the first TreeView, DataGridView, TextBox and Label inside it. It then acts by
 * selecting or expanding tree nodes, clicking the button, or invoking protected event handlers by
 * reflection. Assertions check node texts, the grid's DataTable and the status label, against the
 * databases agenda and stores_demo.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class VisorInformixTests : IDisposable {
    private readonly VisorInformix visor = new VisorInformix();
    private readonly TreeView arbol;
    private readonly DataGridView rejilla;
    private readonly TextBox txtSql;
    private readonly Label lblEstado;

    public VisorInformixTests() {
        visor.Show();
        arbol = Buscar<TreeView>(visor);
        rejilla = Buscar<DataGridView>(visor);
        txtSql = Buscar<TextBox>(visor);
        lblEstado = Buscar<Label>(visor);
    }

    public void Dispose() {
        visor.Dispose();
    }

    /// <summary>
    /// Depth-first search that tests each child before its descendants, so it returns the first
    /// match in Controls order, or null when none exists.
    /// </summary>
    private static T Buscar<T>(Control padre) where T : Control {
        foreach (Control c in padre.Controls) {
            var hallado = c as T ?? Buscar<T>(c);
            if (hallado != null) return hallado;
        }
        return null;
    }

    private static void Invocar(object control, string metodo, EventArgs e) {
        // Reflection reaches protected handlers such as OnKeyDown; with Instance and NonPublic,
        // inherited protected methods are found too.
        control.GetType().GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
    }

    private TreeNode SeleccionarBase(string db) {
        // First throws if no top-level node has this text; assigning SelectedNode then triggers
        // the form's selection handling.
        var nodo = arbol.Nodes.Cast<TreeNode>().First(n => n.Text == db);
        arbol.SelectedNode = nodo;
        return nodo;
    }

    private static string[] Textos(TreeNodeCollection nodos) {
        return nodos.Cast<TreeNode>().Select(n => n.Text).ToArray();
    }

    private int Filas() {
        // Assumes the grid is bound to a DataTable; a null DataSource makes this throw.
        return ((DataTable)rejilla.DataSource).Rows.Count;
    }

    [Fact]
    public void AlIniciarListaLasBasesEnOrdenSinLasDelSistema() {
        Assert.Equal(new[] { "agenda", "stores_demo" }, Textos(arbol.Nodes));
        Assert.Equal(320, Buscar<SplitContainer>(visor).SplitterDistance);
        Assert.Equal(" 2 bases de datos. Despliega una para ver sus tablas.", lblEstado.Text);
    }

    [Fact]
    public void SeleccionarUnaBaseListaSusTablas() {
        var nodo = SeleccionarBase("stores_demo");
        Assert.Equal(new[] { "customer", "orders" }, Textos(nodo.Nodes));
        Assert.Equal(" stores_demo: 2 tablas", lblEstado.Text);
        var otra = arbol.Nodes.Cast<TreeNode>().First(n => n.Text == "agenda");
        otra.Expand();
        Assert.Equal(new[] { "contactos" }, Textos(otra.Nodes));
        // Expanding agenda did not move the selection, so F5 still runs against stores_demo.
        Invocar(visor, "OnKeyDown", new KeyEventArgs(Keys.F5));
        Assert.Equal(" stores_demo: 2 fila(s)", lblEstado.Text);
    }

    [Fact]
    public void UnaBaseQueNoAbreDejaElErrorEnElEstado() {
        var nodo = arbol.Nodes.Add("inexistente");
        // The "DB" tag and placeholder child give this node the shape of a database node, so
        // selecting it makes the form try to open the missing database.
        nodo.Tag = "DB";
        nodo.Nodes.Add("(cargando...)");
        arbol.SelectedNode = nodo;
        Assert.StartsWith(" ERROR: ", lblEstado.Text);
        Assert.Empty(nodo.Nodes);
    }

    [Fact]
    public void DobleClicEnUnaTablaMuestraSusFilas() {
        var tabla = SeleccionarBase("stores_demo").Nodes[0];
        // Simulates a left double-click on the first table, customer.
        Invocar(arbol, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(tabla, MouseButtons.Left, 2, 0, 0));
        Assert.Equal(3, Filas());
        Assert.Equal(" stores_demo.customer  (max. 200 filas)", lblEstado.Text);
    }

    [Fact]
    public void EjecutarYF5LanzanElSqlEnLaBaseSeleccionada() {
        SeleccionarBase("stores_demo");
        txtSql.Text = "SELECT FIRST 2 * FROM customer";
        Buscar<Button>(visor).PerformClick();
        Assert.Equal(2, Filas());
        SeleccionarBase("agenda");
        txtSql.Text = "SELECT FIRST 1 nombre FROM contactos ORDER BY nombre DESC";
        Invocar(visor, "OnKeyDown", new KeyEventArgs(Keys.F5));
        Assert.Equal("Pedro Soto", ((DataTable)rejilla.DataSource).Rows[0]["nombre"]);
        Assert.Equal(" agenda: 1 fila(s)", lblEstado.Text);
    }

    [Fact]
    public void SinBaseSeleccionadaElEstadoPideUna() {
        txtSql.Text = "SELECT FIRST 1 * FROM customer";
        Invocar(visor, "OnKeyDown", new KeyEventArgs(Keys.F5));
        // The grid stays unbound because no database is selected.
        Assert.Null(rejilla.DataSource);
        Assert.Equal(" Selecciona primero una base de datos en el arbol.", lblEstado.Text);
    }
}
