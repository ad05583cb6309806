namespace SyreLio.GmasIEC61131Programming.Model.TypeEditors 
{
    partial class ProgramParametersControl 
    {
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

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
    	  System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgramParametersControl));
		  this.tableLayout = new System.Windows.Forms.TableLayoutPanel();
		  this.panel4 = new System.Windows.Forms.Panel();
		  this.property = new System.Windows.Forms.PropertyGrid();
		  this.panel3 = new System.Windows.Forms.Panel();
		  this.tableLayoutLeft = new System.Windows.Forms.TableLayoutPanel();
		  this.panel8 = new System.Windows.Forms.Panel();
		  this.buttonRemove = new System.Windows.Forms.Button();
		  this.buttonAdd = new System.Windows.Forms.Button();
		  this.buttonDown = new System.Windows.Forms.Button();
		  this.buttonUp = new System.Windows.Forms.Button();
		  this.panel7 = new System.Windows.Forms.Panel();
		  this.listBoxOut = new System.Windows.Forms.ListBox();
		  this.splitterInOut = new System.Windows.Forms.Splitter();
		  this.listBoxIn = new System.Windows.Forms.ListBox();
		  this.panel2 = new System.Windows.Forms.Panel();
		  this.labelProperties = new System.Windows.Forms.Label();
		  this.panel1 = new System.Windows.Forms.Panel();
		  this.labelParameters = new System.Windows.Forms.Label();
		  this.tableLayout.SuspendLayout();
		  this.panel4.SuspendLayout();
		  this.panel3.SuspendLayout();
		  this.tableLayoutLeft.SuspendLayout();
		  this.panel8.SuspendLayout();
		  this.panel7.SuspendLayout();
		  this.panel2.SuspendLayout();
		  this.panel1.SuspendLayout();
		  this.SuspendLayout();
		  // 
		  // tableLayout
		  // 
		  this.tableLayout.ColumnCount = 2;
		  this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
		  this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
		  this.tableLayout.Controls.Add(this.panel4, 1, 1);
		  this.tableLayout.Controls.Add(this.panel3, 0, 1);
		  this.tableLayout.Controls.Add(this.panel2, 1, 0);
		  this.tableLayout.Controls.Add(this.panel1, 0, 0);
		  this.tableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.tableLayout.Location = new System.Drawing.Point(0, 0);
		  this.tableLayout.Name = "tableLayout";
		  this.tableLayout.RowCount = 2;
		  this.tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
		  this.tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
		  this.tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
		  this.tableLayout.Size = new System.Drawing.Size(420, 271);
		  this.tableLayout.TabIndex = 0;
		  // 
		  // panel4
		  // 
		  this.panel4.Controls.Add(this.property);
		  this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.panel4.Location = new System.Drawing.Point(213, 25);
		  this.panel4.Name = "panel4";
		  this.panel4.Size = new System.Drawing.Size(204, 243);
		  this.panel4.TabIndex = 4;
		  // 
		  // property
		  // 
		  this.property.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.property.Location = new System.Drawing.Point(0, 0);
		  this.property.Margin = new System.Windows.Forms.Padding(0);
		  this.property.Name = "property";
		  this.property.Size = new System.Drawing.Size(204, 243);
		  this.property.TabIndex = 0;
		  // 
		  // panel3
		  // 
		  this.panel3.Controls.Add(this.tableLayoutLeft);
		  this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.panel3.Location = new System.Drawing.Point(0, 22);
		  this.panel3.Margin = new System.Windows.Forms.Padding(0);
		  this.panel3.Name = "panel3";
		  this.panel3.Size = new System.Drawing.Size(210, 249);
		  this.panel3.TabIndex = 3;
		  // 
		  // tableLayoutLeft
		  // 
		  this.tableLayoutLeft.ColumnCount = 2;
		  this.tableLayoutLeft.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		  this.tableLayoutLeft.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 26F));
		  this.tableLayoutLeft.Controls.Add(this.panel8, 1, 0);
		  this.tableLayoutLeft.Controls.Add(this.panel7, 0, 0);
		  this.tableLayoutLeft.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.tableLayoutLeft.Location = new System.Drawing.Point(0, 0);
		  this.tableLayoutLeft.Name = "tableLayoutLeft";
		  this.tableLayoutLeft.RowCount = 1;
		  this.tableLayoutLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
		  this.tableLayoutLeft.Size = new System.Drawing.Size(210, 249);
		  this.tableLayoutLeft.TabIndex = 0;
		  // 
		  // panel8
		  // 
		  this.panel8.Controls.Add(this.buttonRemove);
		  this.panel8.Controls.Add(this.buttonAdd);
		  this.panel8.Controls.Add(this.buttonDown);
		  this.panel8.Controls.Add(this.buttonUp);
		  this.panel8.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.panel8.Location = new System.Drawing.Point(184, 0);
		  this.panel8.Margin = new System.Windows.Forms.Padding(0);
		  this.panel8.Name = "panel8";
		  this.panel8.Size = new System.Drawing.Size(26, 249);
		  this.panel8.TabIndex = 1;
		  // 
		  // buttonRemove
		  // 
		  this.buttonRemove.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemove.Image")));
		  this.buttonRemove.Location = new System.Drawing.Point(2, 87);
		  this.buttonRemove.Name = "buttonRemove";
		  this.buttonRemove.Size = new System.Drawing.Size(22, 22);
		  this.buttonRemove.TabIndex = 3;
		  this.buttonRemove.UseVisualStyleBackColor = true;
		  this.buttonRemove.Click += new System.EventHandler(this.RemMember);
		  // 
		  // buttonAdd
		  // 
		  this.buttonAdd.Image = ((System.Drawing.Image)(resources.GetObject("buttonAdd.Image")));
		  this.buttonAdd.Location = new System.Drawing.Point(2, 59);
		  this.buttonAdd.Name = "buttonAdd";
		  this.buttonAdd.Size = new System.Drawing.Size(22, 22);
		  this.buttonAdd.TabIndex = 2;
		  this.buttonAdd.UseVisualStyleBackColor = true;
		  this.buttonAdd.Click += new System.EventHandler(this.AddMember);
		  // 
		  // buttonDown
		  // 
		  this.buttonDown.Image = ((System.Drawing.Image)(resources.GetObject("buttonDown.Image")));
		  this.buttonDown.Location = new System.Drawing.Point(2, 31);
		  this.buttonDown.Name = "buttonDown";
		  this.buttonDown.Size = new System.Drawing.Size(22, 22);
		  this.buttonDown.TabIndex = 1;
		  this.buttonDown.UseVisualStyleBackColor = true;
		  this.buttonDown.Click += new System.EventHandler(this.MoveMemberDown);
		  // 
		  // buttonUp
		  // 
		  this.buttonUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
		  this.buttonUp.Image = ((System.Drawing.Image)(resources.GetObject("buttonUp.Image")));
		  this.buttonUp.Location = new System.Drawing.Point(2, 3);
		  this.buttonUp.Name = "buttonUp";
		  this.buttonUp.Size = new System.Drawing.Size(22, 22);
		  this.buttonUp.TabIndex = 0;
		  this.buttonUp.UseVisualStyleBackColor = true;
		  this.buttonUp.Click += new System.EventHandler(this.MoveMemberUp);
		  // 
		  // panel7
		  // 
		  this.panel7.Controls.Add(this.listBoxOut);
		  this.panel7.Controls.Add(this.splitterInOut);
		  this.panel7.Controls.Add(this.listBoxIn);
		  this.panel7.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.panel7.Location = new System.Drawing.Point(3, 3);
		  this.panel7.Name = "panel7";
		  this.panel7.Size = new System.Drawing.Size(178, 243);
		  this.panel7.TabIndex = 0;
		  // 
		  // listBoxOut
		  // 
		  this.listBoxOut.BackColor = System.Drawing.SystemColors.Control;
		  this.listBoxOut.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		  this.listBoxOut.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.listBoxOut.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
		  this.listBoxOut.FormattingEnabled = true;
		  this.listBoxOut.IntegralHeight = false;
		  this.listBoxOut.ItemHeight = 15;
		  this.listBoxOut.Location = new System.Drawing.Point(0, 121);
		  this.listBoxOut.Name = "listBoxOut";
		  this.listBoxOut.Size = new System.Drawing.Size(178, 122);
		  this.listBoxOut.TabIndex = 2;
		  this.listBoxOut.SelectedIndexChanged += new System.EventHandler(this.SelectedOutMemberChanged);
		  this.listBoxOut.Enter += new System.EventHandler(this.OnListOutSelected);
		  // 
		  // splitterInOut
		  // 
		  this.splitterInOut.Dock = System.Windows.Forms.DockStyle.Top;
		  this.splitterInOut.Location = new System.Drawing.Point(0, 120);
		  this.splitterInOut.Name = "splitterInOut";
		  this.splitterInOut.Size = new System.Drawing.Size(178, 1);
		  this.splitterInOut.TabIndex = 1;
		  this.splitterInOut.TabStop = false;
		  // 
		  // listBoxIn
		  // 
		  this.listBoxIn.BackColor = System.Drawing.SystemColors.Control;
		  this.listBoxIn.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		  this.listBoxIn.Dock = System.Windows.Forms.DockStyle.Top;
		  this.listBoxIn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
		  this.listBoxIn.FormattingEnabled = true;
		  this.listBoxIn.IntegralHeight = false;
		  this.listBoxIn.ItemHeight = 15;
		  this.listBoxIn.Location = new System.Drawing.Point(0, 0);
		  this.listBoxIn.Name = "listBoxIn";
		  this.listBoxIn.Size = new System.Drawing.Size(178, 120);
		  this.listBoxIn.TabIndex = 0;
		  this.listBoxIn.SelectedIndexChanged += new System.EventHandler(this.SelectedInMemberChanged);
		  this.listBoxIn.Enter += new System.EventHandler(this.OnListInSelected);
		  // 
		  // panel2
		  // 
		  this.panel2.Controls.Add(this.labelProperties);
		  this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.panel2.Location = new System.Drawing.Point(210, 0);
		  this.panel2.Margin = new System.Windows.Forms.Padding(0);
		  this.panel2.Name = "panel2";
		  this.panel2.Size = new System.Drawing.Size(210, 22);
		  this.panel2.TabIndex = 2;
		  // 
		  // labelProperties
		  // 
		  this.labelProperties.AutoSize = true;
		  this.labelProperties.Location = new System.Drawing.Point(3, 5);
		  this.labelProperties.Name = "labelProperties";
		  this.labelProperties.Size = new System.Drawing.Size(57, 13);
		  this.labelProperties.TabIndex = 3;
		  this.labelProperties.Text = "Properties:";
		  this.labelProperties.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		  // 
		  // panel1
		  // 
		  this.panel1.Controls.Add(this.labelParameters);
		  this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.panel1.Location = new System.Drawing.Point(0, 0);
		  this.panel1.Margin = new System.Windows.Forms.Padding(0);
		  this.panel1.Name = "panel1";
		  this.panel1.Size = new System.Drawing.Size(210, 22);
		  this.panel1.TabIndex = 0;
		  // 
		  // labelParameters
		  // 
		  this.labelParameters.AutoSize = true;
		  this.labelParameters.Location = new System.Drawing.Point(3, 5);
		  this.labelParameters.Name = "labelParameters";
		  this.labelParameters.Size = new System.Drawing.Size(63, 13);
		  this.labelParameters.TabIndex = 2;
		  this.labelParameters.Text = global::SyreLio.GmasIEC61131Programming.Model.Properties.Resources.Model_Parameters + ":";
		  this.labelParameters.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		  // 
		  // ProgramParametersControl
		  // 
		  this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		  this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		  this.Controls.Add(this.tableLayout);
		  this.Margin = new System.Windows.Forms.Padding(0);
		  this.Name = "ProgramParametersControl";
		  this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 9);
		  this.Size = new System.Drawing.Size(420, 280);
		  this.tableLayout.ResumeLayout(false);
		  this.panel4.ResumeLayout(false);
		  this.panel3.ResumeLayout(false);
		  this.tableLayoutLeft.ResumeLayout(false);
		  this.panel8.ResumeLayout(false);
		  this.panel7.ResumeLayout(false);
		  this.panel2.ResumeLayout(false);
		  this.panel2.PerformLayout();
		  this.panel1.ResumeLayout(false);
		  this.panel1.PerformLayout();
		  this.ResumeLayout(false);
      }

      #endregion

      private System.Windows.Forms.TableLayoutPanel tableLayout;
      private System.Windows.Forms.Panel panel4;
      private System.Windows.Forms.Panel panel3;
      private System.Windows.Forms.Panel panel2;
      private System.Windows.Forms.Label labelProperties;
      private System.Windows.Forms.Panel panel1;
      private System.Windows.Forms.Label labelParameters;
      private System.Windows.Forms.PropertyGrid property;
      private System.Windows.Forms.TableLayoutPanel tableLayoutLeft;
      private System.Windows.Forms.Panel panel8;
      private System.Windows.Forms.Button buttonDown;
      private System.Windows.Forms.Button buttonUp;
      private System.Windows.Forms.Panel panel7;
      private System.Windows.Forms.ListBox listBoxIn;
      private System.Windows.Forms.Button buttonRemove;
      private System.Windows.Forms.Button buttonAdd;
      private System.Windows.Forms.ListBox listBoxOut;
      private System.Windows.Forms.Splitter splitterInOut;
   }
}
