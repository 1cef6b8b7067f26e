namespace CanvasControl
{
    partial class ChartCanvas
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ChartCanvas));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.toolBarButtonZoomOut = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonZoomIn = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonFind = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSeries = new System.Windows.Forms.ToolBarButton();
            this.canvas1 = new CanvasControl.Canvas();
            this.canvas1.CoordSys = CanvasControl.Canvas.CoordSystem.UpRight;
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonZoomOut,
            this.toolBarButtonZoomIn,
            this.toolBarButton1,
            this.toolBarButtonFind,
            this.toolBarButtonSeries});
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(328, 28);
            this.toolBar1.TabIndex = 0;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarButtonZoomOut
            // 
            this.toolBarButtonZoomOut.ImageIndex = 0;
            // 
            // toolBarButtonZoomIn
            // 
            this.toolBarButtonZoomIn.ImageIndex = 1;
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonFind
            // 
            this.toolBarButtonFind.ImageIndex = 4;
            // 
            // toolBarButtonSeries
            // 
            this.toolBarButtonSeries.ImageIndex = 5;
            // 
            // canvas1
            // 
            this.canvas1.BgColor = System.Drawing.Color.Gray;
            this.canvas1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.canvas1.Location = new System.Drawing.Point(0, 28);
            this.canvas1.Name = "canvas1";
            this.canvas1.Size = new System.Drawing.Size(328, 234);
            this.canvas1.TabIndex = 1;
            // 
            // ChartCanvas
            // 
            this.Controls.Add(this.canvas1);
            this.Controls.Add(this.toolBar1);
            this.Name = "ChartCanvas";
            this.Size = new System.Drawing.Size(328, 262);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton toolBarButtonZoomOut;
        private System.Windows.Forms.ToolBarButton toolBarButtonZoomIn;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton toolBarButtonFind;
        private System.Windows.Forms.ToolBarButton toolBarButtonSeries;
        private Canvas canvas1;
    }
}
