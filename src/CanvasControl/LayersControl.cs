/*
 * Edits the layers of one Canvas. A checkbox list shows the layers in Order, and a property grid
 * shows the layer selected in the list. setCanvas must run before any user action, because every
 * handler uses m_canvas. setCanvas fills the list, then subscribes to the model's
 * LayerChangedEvent; from then on, each raised event rebuilds the list, and Dispose removes the
 * subscription. Checking an item toggles the layer's visibility, the arrow buttons reorder layers
 * through the model, clicking an item makes its layer current, and the create button adds a layer
 * named from the text box.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GeomModel;

namespace CanvasControl
{

    /// <summary>
    /// Contains list of Canvas layers and list of objects belonging to selected layer
    /// </summary>
    public class LayersControl : UserControl
    {
        /// <summary>
        /// Null until setCanvas.
        /// </summary>
        private Canvas m_canvas;
        /// <summary>
        /// Name of the layer last selected or checked in the list.
        /// </summary>
        private string m_current;
        public LayersControl()
        {
            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();

            listView1.GridLines = true;
        }
        /// <summary>
        /// Sorts the layers by Order through a SortedList. Two layers with equal Order make Add
        /// throw ArgumentException. Clearing the items also drops the current selection, so each
        /// rebuild leaves nothing selected.
        /// </summary>
        public void updateLayers()
        {
            CanvasGeomModel model = m_canvas.getGeomModel();
            ArrayList layers = model.getLayers();
            listView1.Items.Clear();
            SortedList layer_list = new SortedList();

            foreach (CanvasLayer layer in layers)
                layer_list.Add(layer.Order, layer);
            int id = 0;
            foreach (CanvasLayer layer in layer_list.Values)
            {
                ListViewItem item = new ListViewItem(layer.Name, id++);
                item.Checked = layer.Visiable;
                listView1.Items.Add(item);
            }
        }
        /// <summary>
        /// Sets the canvas, fills the list, and only then subscribes to the model's layer events.
        /// </summary>
        public void setCanvas(Canvas c)
        {
            m_canvas = c;
            updateLayers();
            m_canvas.getGeomModel().LayerChangedEvent += new CanvasGeomModel.LayerChangedEventHandler(this.onLayerChanged);
        }
        #region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The model outlives this control, so it must stop calling it.
                if (m_canvas != null)
                    m_canvas.getGeomModel().LayerChangedEvent -= new CanvasGeomModel.LayerChangedEventHandler(this.onLayerChanged);
            }
            base.Dispose(disposing);
        }
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonCreate;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.PropertyGrid propertyGridLayers;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Splitter splitter1;
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listView1 = new System.Windows.Forms.ListView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.buttonCreate = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.propertyGridLayers = new System.Windows.Forms.PropertyGrid();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Dock = System.Windows.Forms.DockStyle.Left;
            this.listView1.FullRowSelect = true;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(96, 144);
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.List;
            this.listView1.Click += new System.EventHandler(this.listView1_Click);
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            this.listView1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView1_ItemCheck);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonDelete);
            this.panel1.Controls.Add(this.buttonDown);
            this.panel1.Controls.Add(this.buttonUp);
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Controls.Add(this.buttonCreate);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(296, 38);
            this.panel1.TabIndex = 5;
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(232, 8);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(56, 23);
            this.buttonDelete.TabIndex = 4;
            this.buttonDelete.Text = "delete";
            // 
            // buttonDown
            // 
            this.buttonDown.Location = new System.Drawing.Point(192, 8);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(32, 23);
            this.buttonDown.TabIndex = 3;
            this.buttonDown.Text = ">>";
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            this.buttonUp.Location = new System.Drawing.Point(160, 8);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(32, 23);
            this.buttonUp.TabIndex = 2;
            this.buttonUp.Text = "<<";
            this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(8, 8);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(96, 22);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "new-name";
            // 
            // buttonCreate
            // 
            this.buttonCreate.Location = new System.Drawing.Point(112, 8);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(40, 23);
            this.buttonCreate.TabIndex = 0;
            this.buttonCreate.Text = "new ";
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.propertyGridLayers);
            this.panel2.Controls.Add(this.splitter1);
            this.panel2.Controls.Add(this.listView1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 38);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(296, 144);
            this.panel2.TabIndex = 6;
            // 
            // propertyGridLayers
            // 
            this.propertyGridLayers.CommandsVisibleIfAvailable = true;
            this.propertyGridLayers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridLayers.LargeButtons = false;
            this.propertyGridLayers.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGridLayers.Location = new System.Drawing.Point(99, 0);
            this.propertyGridLayers.Name = "propertyGridLayers";
            this.propertyGridLayers.Size = new System.Drawing.Size(197, 144);
            this.propertyGridLayers.TabIndex = 6;
            this.propertyGridLayers.Text = "propertyGrid1";
            this.propertyGridLayers.ViewBackColor = System.Drawing.SystemColors.Window;
            this.propertyGridLayers.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(96, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 144);
            this.splitter1.TabIndex = 5;
            this.splitter1.TabStop = false;
            // 
            // LayersControl
            // 
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "LayersControl";
            this.Size = new System.Drawing.Size(296, 182);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Rebuilds the whole list on every event; the event's arguments are not read.
        /// </summary>
        public void onLayerChanged(object sender, LayerEventArgs args)
        {
            updateLayers();
        }

        /// <summary>
        /// Uses only the first selected item. If no layer has that name, the grid keeps showing the
        /// layer it showed before.
        /// </summary>
        private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
                return;
            m_current = listView1.SelectedItems[0].Text;
            CanvasLayer layer=m_canvas.layerByName(m_current);
            if (layer == null)
                return;
            propertyGridLayers.SelectedObject = layer;
        }

        /// <summary>
        /// ItemCheck fires before the check state changes, so CurrentValue holds the old state:
        /// checking an unchecked item makes its layer visible. Only the hiding branch refreshes the
        /// property grid.
        /// </summary>
        private void listView1_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            
            m_current = listView1.Items[e.Index].Text;
            CanvasLayer layer = m_canvas.layerByName(m_current);
            if (layer == null)
                return;
            if (e.CurrentValue != CheckState.Checked)
            {
                layer.Visiable = true;
                m_canvas.Invalidate();
            }
            else
            {
                layer.Visiable = false;
                m_canvas.Invalidate();
                propertyGridLayers.Update();
            }
        }

        private void buttonCreate_Click(object sender, System.EventArgs e)
        {
            // The new layer is GreenYellow and becomes the canvas's current layer right away.
            CanvasLayer layer = m_canvas.createLayer(textBox1.Text, System.Drawing.Color.GreenYellow, 0, true);
            m_canvas.CurrentLayer = layer;
        }

        /// <summary>
        /// The "&lt;&lt;" button moves the first selected layer up through the model. It does
        /// nothing when no item is selected.
        /// </summary>
        private void buttonUp_Click(object sender, System.EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
                return;

            m_canvas.getGeomModel().moveLayerUp(listView1.SelectedItems[0].Text);
        }

        /// <summary>
        /// The "&gt;&gt;" button works like buttonUp_Click but moves the layer the other way
        /// through the model.
        /// </summary>
        private void buttonDown_Click(object sender, System.EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
                return;

            m_canvas.getGeomModel().moveLayerDown(listView1.SelectedItems[0].Text);
        }

        /// <summary>
        /// The layer is looked up through the model, and a name it does not know leaves the current
        /// layer unchanged.
        /// </summary>
        private void listView1_Click(object sender, System.EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
                return;
            CanvasLayer layer=m_canvas.getGeomModel().layerByName(listView1.SelectedItems[0].Text);
            if (layer != null)
                m_canvas.CurrentLayer = layer;
        }

    }

}
