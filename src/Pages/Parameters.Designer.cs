using System;


namespace Ixriren.HumanResources.GotoPayroll.Pages
{
	partial class Parameters
	{
		/// <summary>
		/// Variável de designer necessária.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Limpar os recursos que estão sendo usados.
		/// </summary>
		/// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Código gerado pelo Designer de Componentes

		/// <summary>
		/// Método necessário para suporte ao Designer - não modifique 
		/// o conteúdo deste método com o editor de código.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Funcionários (para Colaboradores)");
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Contratos");
			System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("Remunerações");
			System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem("Descontos (para Deduções)");
			System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem("Acumulados (dos processamentos anteriores)");
			System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem("Planos Contratuais");
			System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem("Contas Benefícios (Contratos)");
			System.Windows.Forms.ListViewItem listViewItem8 = new System.Windows.Forms.ListViewItem("Conta Benefício (Entradas)");
			System.Windows.Forms.ListViewItem listViewItem9 = new System.Windows.Forms.ListViewItem("Ausências");
			System.Windows.Forms.ListViewItem listViewItem10 = new System.Windows.Forms.ListViewItem("Férias");
			System.Windows.Forms.ListViewItem listViewItem11 = new System.Windows.Forms.ListViewItem("Remunerações Extra");
			System.Windows.Forms.ListViewItem listViewItem12 = new System.Windows.Forms.ListViewItem("Formações Profissionais");
			System.Windows.Forms.ListViewItem listViewItem13 = new System.Windows.Forms.ListViewItem("Dimensões");
			this.listView1 = new System.Windows.Forms.ListView();
			this.label4 = new System.Windows.Forms.Label();
			this.nudMes = new System.Windows.Forms.NumericUpDown();
			this.nudAno = new System.Windows.Forms.NumericUpDown();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.txtPrefixoColaborador = new System.Windows.Forms.TextBox();
			this.chkActivateContracts = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.panel4 = new System.Windows.Forms.Panel();
			this.startTrainingPicker = new System.Windows.Forms.DateTimePicker();
			this.label1 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.cmbPeopleCompanies = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.lblProduct = new System.Windows.Forms.Label();
			this.cmbCompanies = new System.Windows.Forms.ComboBox();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.panelMappings = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.txtMappingsFile = new System.Windows.Forms.TextBox();
			this.btnSelectMappingsFile = new System.Windows.Forms.Button();
			this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
			((System.ComponentModel.ISupportInitialize)(this.nudMes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudAno)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.panel4.SuspendLayout();
			this.panelMappings.SuspendLayout();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.BackColor = System.Drawing.SystemColors.Control;
			this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listView1.CheckBoxes = true;
			this.listView1.HideSelection = false;
			listViewItem1.Checked = true;
			listViewItem1.StateImageIndex = 1;
			listViewItem1.Tag = "0";
			listViewItem2.Checked = true;
			listViewItem2.StateImageIndex = 1;
			listViewItem2.Tag = "1";
			listViewItem3.StateImageIndex = 0;
			listViewItem3.Tag = "2";
			listViewItem4.StateImageIndex = 0;
			listViewItem4.Tag = "3";
			listViewItem5.StateImageIndex = 0;
			listViewItem5.Tag = "4";
			listViewItem6.StateImageIndex = 0;
			listViewItem6.Tag = "5";
			listViewItem7.StateImageIndex = 0;
			listViewItem7.Tag = "6";
			listViewItem8.StateImageIndex = 0;
			listViewItem8.Tag = "7";
			listViewItem9.StateImageIndex = 0;
			listViewItem10.StateImageIndex = 0;
			listViewItem11.StateImageIndex = 0;
			listViewItem12.StateImageIndex = 0;
			listViewItem13.StateImageIndex = 0;
			this.listView1.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4,
            listViewItem5,
            listViewItem6,
            listViewItem7,
            listViewItem8,
            listViewItem9,
            listViewItem10,
            listViewItem11,
            listViewItem12,
            listViewItem13});
			this.listView1.Location = new System.Drawing.Point(56, 442);
			this.listView1.Name = "listView1";
			this.listView1.ShowGroups = false;
			this.listView1.Size = new System.Drawing.Size(272, 210);
			this.listView1.TabIndex = 8;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.List;
			this.listView1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView1_ItemCheck);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.label4.Location = new System.Drawing.Point(28, 418);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(194, 14);
			this.label4.TabIndex = 7;
			this.label4.Text = "Selecione as entidades a importar:";
			// 
			// nudMes
			// 
			this.nudMes.Location = new System.Drawing.Point(123, 179);
			this.nudMes.Maximum = new decimal(new int[] {
            12,
            0,
            0,
            0});
			this.nudMes.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudMes.Name = "nudMes";
			this.nudMes.Size = new System.Drawing.Size(47, 21);
			this.nudMes.TabIndex = 4;
			this.nudMes.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
			this.nudMes.ValueChanged += new System.EventHandler(this.nudMes_ValueChanged);
			// 
			// nudAno
			// 
			this.nudAno.Location = new System.Drawing.Point(56, 179);
			this.nudAno.Maximum = new decimal(new int[] {
            2030,
            0,
            0,
            0});
			this.nudAno.Minimum = new decimal(new int[] {
            2019,
            0,
            0,
            0});
			this.nudAno.Name = "nudAno";
			this.nudAno.Size = new System.Drawing.Size(48, 21);
			this.nudAno.TabIndex = 3;
			this.nudAno.Value = new decimal(new int[] {
            2020,
            0,
            0,
            0});
			this.nudAno.ValueChanged += new System.EventHandler(this.nudAno_ValueChanged);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// txtPrefixoColaborador
			// 
			this.txtPrefixoColaborador.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.txtPrefixoColaborador.Location = new System.Drawing.Point(56, 319);
			this.txtPrefixoColaborador.MaxLength = 10;
			this.txtPrefixoColaborador.Name = "txtPrefixoColaborador";
			this.txtPrefixoColaborador.Size = new System.Drawing.Size(114, 21);
			this.txtPrefixoColaborador.TabIndex = 22;
			// 
			// chkActivateContracts
			// 
			this.chkActivateContracts.AutoSize = true;
			this.chkActivateContracts.Checked = true;
			this.chkActivateContracts.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkActivateContracts.Location = new System.Drawing.Point(31, 364);
			this.chkActivateContracts.Name = "chkActivateContracts";
			this.chkActivateContracts.Size = new System.Drawing.Size(177, 17);
			this.chkActivateContracts.TabIndex = 23;
			this.chkActivateContracts.Text = "Ativar Contratos na importação";
			this.chkActivateContracts.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.label3.Location = new System.Drawing.Point(27, 154);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(294, 14);
			this.label3.TabIndex = 0;
			this.label3.Text = "Indique o ano e mês para início para obter os dados:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.label2.Location = new System.Drawing.Point(28, 298);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(415, 14);
			this.label2.TabIndex = 0;
			this.label2.Text = "Indique um prefixo para colaboradores (deixe vazio para manter o original):";
			// 
			// panel4
			// 
			this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel4.AutoScroll = true;
			this.panel4.Controls.Add(this.startTrainingPicker);
			this.panel4.Controls.Add(this.label1);
			this.panel4.Controls.Add(this.label7);
			this.panel4.Controls.Add(this.cmbPeopleCompanies);
			this.panel4.Controls.Add(this.label6);
			this.panel4.Controls.Add(this.lblProduct);
			this.panel4.Controls.Add(this.cmbCompanies);
			this.panel4.Controls.Add(this.label3);
			this.panel4.Controls.Add(this.nudAno);
			this.panel4.Controls.Add(this.nudMes);
			this.panel4.Controls.Add(this.chkActivateContracts);
			this.panel4.Controls.Add(this.label2);
			this.panel4.Controls.Add(this.txtPrefixoColaborador);
			this.panel4.Controls.Add(this.listView1);
			this.panel4.Controls.Add(this.label4);
			this.panel4.Location = new System.Drawing.Point(11, 11);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(674, 697);
			this.panel4.TabIndex = 29;
			// 
			// startTrainingPicker
			// 
			this.startTrainingPicker.Checked = false;
			this.startTrainingPicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.startTrainingPicker.Location = new System.Drawing.Point(56, 253);
			this.startTrainingPicker.Name = "startTrainingPicker";
			this.startTrainingPicker.Size = new System.Drawing.Size(114, 21);
			this.startTrainingPicker.TabIndex = 31;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.label1.Location = new System.Drawing.Point(27, 231);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(325, 14);
			this.label1.TabIndex = 30;
			this.label1.Text = "Indique a data de início para obter a formação profissional:";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(27, 87);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(38, 13);
			this.label7.TabIndex = 29;
			this.label7.Text = "Cloud:";
			// 
			// cmbPeopleCompanies
			// 
			this.cmbPeopleCompanies.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbPeopleCompanies.FormattingEnabled = true;
			this.cmbPeopleCompanies.Location = new System.Drawing.Point(110, 83);
			this.cmbPeopleCompanies.Name = "cmbPeopleCompanies";
			this.cmbPeopleCompanies.Size = new System.Drawing.Size(352, 21);
			this.cmbPeopleCompanies.TabIndex = 28;
			this.cmbPeopleCompanies.SelectedIndexChanged += new System.EventHandler(this.cmbPeopleCompanies_SelectedIndexChanged);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.label6.Location = new System.Drawing.Point(27, 26);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(382, 14);
			this.label6.TabIndex = 25;
			this.label6.Text = "Estabeleça a relação entre a empresa de origem no Desktop e Cloud";
			// 
			// lblProduct
			// 
			this.lblProduct.AutoSize = true;
			this.lblProduct.Location = new System.Drawing.Point(27, 59);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(50, 13);
			this.lblProduct.TabIndex = 26;
			this.lblProduct.Text = "Desktop:";
			// 
			// cmbCompanies
			// 
			this.cmbCompanies.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCompanies.FormattingEnabled = true;
			this.cmbCompanies.Location = new System.Drawing.Point(110, 56);
			this.cmbCompanies.Name = "cmbCompanies";
			this.cmbCompanies.Size = new System.Drawing.Size(352, 21);
			this.cmbCompanies.TabIndex = 27;
			this.cmbCompanies.SelectedIndexChanged += new System.EventHandler(this.cmbCompanies_SelectedIndexChanged);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.DefaultExt = "xml";
			this.openFileDialog1.FileName = "Mappings.xml";
			this.openFileDialog1.Filter = "XML files (*.xml)|*.xml";
			// 
			// panelMappings
			// 
			this.panelMappings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panelMappings.AutoScroll = true;
			this.panelMappings.Controls.Add(this.label5);
			this.panelMappings.Controls.Add(this.txtMappingsFile);
			this.panelMappings.Controls.Add(this.btnSelectMappingsFile);
			this.panelMappings.Controls.Add(this.propertyGrid1);
			this.panelMappings.Location = new System.Drawing.Point(691, 11);
			this.panelMappings.Name = "panelMappings";
			this.panelMappings.Size = new System.Drawing.Size(578, 697);
			this.panelMappings.TabIndex = 32;
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(3, 639);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(177, 13);
			this.label5.TabIndex = 35;
			this.label5.Text = "Carregar ficheiro de mapeamentos:";
			// 
			// txtMappingsFile
			// 
			this.txtMappingsFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.txtMappingsFile.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.txtMappingsFile.Location = new System.Drawing.Point(3, 659);
			this.txtMappingsFile.Name = "txtMappingsFile";
			this.txtMappingsFile.ReadOnly = true;
			this.txtMappingsFile.Size = new System.Drawing.Size(533, 21);
			this.txtMappingsFile.TabIndex = 32;
			this.txtMappingsFile.Click += new System.EventHandler(this.txtMappingsFile_Click);
			this.txtMappingsFile.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtMappingsFile_KeyPress);
			// 
			// btnSelectMappingsFile
			// 
			this.btnSelectMappingsFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSelectMappingsFile.Location = new System.Drawing.Point(542, 661);
			this.btnSelectMappingsFile.Name = "btnSelectMappingsFile";
			this.btnSelectMappingsFile.Size = new System.Drawing.Size(30, 18);
			this.btnSelectMappingsFile.TabIndex = 33;
			this.btnSelectMappingsFile.Text = "°°°";
			this.btnSelectMappingsFile.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.btnSelectMappingsFile.UseVisualStyleBackColor = true;
			this.btnSelectMappingsFile.Click += new System.EventHandler(this.btnSelectMappingsFile_Click);
			// 
			// propertyGrid1
			// 
			this.propertyGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.propertyGrid1.CommandsVisibleIfAvailable = false;
			this.propertyGrid1.Location = new System.Drawing.Point(6, 0);
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.propertyGrid1.Size = new System.Drawing.Size(569, 620);
			this.propertyGrid1.TabIndex = 34;
			this.propertyGrid1.ToolbarVisible = false;
			// 
			// Parameters
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelMappings);
			this.Controls.Add(this.panel4);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.Name = "Parameters";
			this.Padding = new System.Windows.Forms.Padding(8);
			this.Size = new System.Drawing.Size(1280, 719);
			((System.ComponentModel.ISupportInitialize)(this.nudMes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudAno)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.panelMappings.ResumeLayout(false);
			this.panelMappings.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
		private System.Windows.Forms.NumericUpDown nudMes;
		private System.Windows.Forms.NumericUpDown nudAno;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.TextBox txtPrefixoColaborador;
		private System.Windows.Forms.CheckBox chkActivateContracts;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox cmbPeopleCompanies;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.ComboBox cmbCompanies;
		private System.Windows.Forms.Panel panelMappings;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtMappingsFile;
		private System.Windows.Forms.Button btnSelectMappingsFile;
		private System.Windows.Forms.PropertyGrid propertyGrid1;
		private System.Windows.Forms.DateTimePicker startTrainingPicker;
		private System.Windows.Forms.Label label1;
	}
}
