namespace SqlRewrite {
    using System;
    using gudusoft.gsqlparser;
    
    
    public class mainForm : System.Windows.Forms.Form {
        
        private sqlrewrite sqlrewrite;
        
        private System.Windows.Forms.ComboBox inputCaseCombo;
        
        private System.Windows.Forms.Button transferButton;
        
        private System.Windows.Forms.ComboBox outputCaseCombo;
        
        private System.Windows.Forms.TextBox inputText;
        
        private System.Windows.Forms.TextBox outputText;
        
        private System.Windows.Forms.Label leadingLabel;
        
        private System.Windows.Forms.TextBox leadingText;
        
        private System.Windows.Forms.Label hintLabel;
        
        private System.Windows.Forms.TextBox hintText;
        
        private System.Windows.Forms.Label indexNameLabel;
        
        private System.Windows.Forms.TextBox indexNameText;
        
        private System.ComponentModel.IContainer components = null;
        
        public mainForm() {
            this.InitializeComponent();
        }
        
        private void inputCaseCombo_SelectedIndexChanged(object sender, EventArgs e) {
            switch (inputCaseCombo.SelectedIndex) {
                case 0:
                    inputText.Text = Properties.Resources.case1;
                    break;
                case 1:
                    inputText.Text = Properties.Resources.case2;
                    break;
                case 2:
                    inputText.Text = Properties.Resources.case3;
                    break;
                case 3:
                    inputText.Text = Properties.Resources.case4;
                    break;
                case 4:
                    inputText.Text = Properties.Resources.case5;
                    break;
                case 5:
                    inputText.Text = Properties.Resources.case6;
                    break;
                case 6:
                    inputText.Text = Properties.Resources.case7;
                    break;
                case 7:
                    inputText.Text = Properties.Resources.case8;
                    break;
                case 8:
                    inputText.Text = Properties.Resources.case9;
                    break;
                case 9:
                    inputText.Text = Properties.Resources.case10;
                    leadingText.Text = "salary";
                    break;
                case 10:
                    inputText.Text = Properties.Resources.case11;
                    leadingText.Text = "EMP, SALARY";
                    hintText.Text = "USE_HASH, USE_NL";
                    break;
                case 11:
                    inputText.Text = Properties.Resources.case12;
                    break;
                default:
                    inputText.Text = "";
                    break;
            }
        }
        
        private void outputCaseCombo_SelectedIndexChanged(object sender, EventArgs e) {
            int index = outputCaseCombo.SelectedIndex;
            if (this.sqlrewrite != null && index > -1 && index < this.sqlrewrite.AlterSqls.Count) {
                outputText.Text = this.sqlrewrite.AlterSqls[index];
            }
        }
        
        private void transferButton_Click(object sender, EventArgs e) {
            this.sqlrewrite = null;
            outputCaseCombo.Items.Clear();
            outputCaseCombo.Text = "";
            this.sqlrewrite = new sqlrewrite();
            
            switch (inputCaseCombo.SelectedIndex) {
                case 0:
                    this.sqlrewrite.rewriteSqlByRule1(inputText.Text, TDbVendor.DbvOracle);
                    break;
                case 1:
                    this.sqlrewrite.rewriteSqlByRule2(inputText.Text, TDbVendor.DbvOracle);
                    break;
                case 2:
                    this.sqlrewrite.rewriteSqlByRule3(inputText.Text, TDbVendor.DbvOracle);
                    break;
                case 3:
                    this.sqlrewrite.rewriteSqlByRule4(inputText.Text, TDbVendor.DbvOracle);
                    break;
                case 4:
                    this.sqlrewrite.rewriteSqlByRule5(inputText.Text, TDbVendor.DbvOracle);
                    break;
                case 5:
                    this.sqlrewrite.rewriteSqlByRule6(inputText.Text, TDbVendor.DbvOracle);
                    break;
                case 6:
                    this.sqlrewrite.rewriteSqlByRule7(inputText.Text, TDbVendor.DbvOracle);
                    break;
                case 7:
                    this.sqlrewrite.rewriteSqlByRule8(inputText.Text, TDbVendor.DbvOracle);
                    break;
                case 8:
                    this.sqlrewrite.rewriteSqlByRule9(inputText.Text, TDbVendor.DbvOracle);
                    break;
                case 9:
                    this.sqlrewrite.rewriteSqlByRule10(inputText.Text, leadingText.Text, TDbVendor.DbvOracle);
                    break;
                case 10:
                    this.sqlrewrite.rewriteSqlByRule11(inputText.Text, leadingText.Text, hintText.Text, indexNameText.Text, TDbVendor.DbvOracle);
                    break;
                case 11:
                    this.sqlrewrite.rewriteSqlByRule12(inputText.Text, TDbVendor.DbvOracle);
                    break;
            }
            
            if (this.sqlrewrite.HintMessage != null) {
                outputText.Text = this.sqlrewrite.HintMessage;
                return;
            }
            
            for (int i = 1; i <= this.sqlrewrite.AlterSqls.Count; i++) {
                outputCaseCombo.Items.Add("alternative_sql #" + i);
            }
            
            if (outputCaseCombo.Items.Count > 0) {
                outputCaseCombo.SelectedIndex = 0;
                outputText.Text = this.sqlrewrite.AlterSqls[0];
            } else {
                outputText.Text = "No alter sql created";
            }
        }
        
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent() {
            this.inputCaseCombo = new System.Windows.Forms.ComboBox();
            this.transferButton = new System.Windows.Forms.Button();
            this.outputCaseCombo = new System.Windows.Forms.ComboBox();
            this.inputText = new System.Windows.Forms.TextBox();
            this.outputText = new System.Windows.Forms.TextBox();
            this.leadingLabel = new System.Windows.Forms.Label();
            this.leadingText = new System.Windows.Forms.TextBox();
            this.hintLabel = new System.Windows.Forms.Label();
            this.hintText = new System.Windows.Forms.TextBox();
            this.indexNameLabel = new System.Windows.Forms.Label();
            this.indexNameText = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // inputCaseCombo
            // 
            this.inputCaseCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.inputCaseCombo.FormattingEnabled = true;
            this.inputCaseCombo.Items.AddRange(new object[] {
            "Case #1",
            "Case #2",
            "Case #3",
            "Case #4",
            "Case #5",
            "Case #6",
            "Case #7",
            "Case #8",
            "Case #9",
            "Case #10",
            "Case #11",
            "Case #12"});
            this.inputCaseCombo.Location = new System.Drawing.Point(12, 13);
            this.inputCaseCombo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.inputCaseCombo.Name = "inputCaseCombo";
            this.inputCaseCombo.Size = new System.Drawing.Size(186, 25);
            this.inputCaseCombo.TabIndex = 0;
            this.inputCaseCombo.SelectedIndexChanged += new System.EventHandler(this.inputCaseCombo_SelectedIndexChanged);
            // 
            // transferButton
            // 
            this.transferButton.Location = new System.Drawing.Point(350, 13);
            this.transferButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.transferButton.Name = "transferButton";
            this.transferButton.Size = new System.Drawing.Size(87, 26);
            this.transferButton.TabIndex = 1;
            this.transferButton.Text = "Go";
            this.transferButton.UseVisualStyleBackColor = true;
            this.transferButton.Click += new System.EventHandler(this.transferButton_Click);
            // 
            // outputCaseCombo
            // 
            this.outputCaseCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.outputCaseCombo.FormattingEnabled = true;
            this.outputCaseCombo.Location = new System.Drawing.Point(443, 13);
            this.outputCaseCombo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.outputCaseCombo.Name = "outputCaseCombo";
            this.outputCaseCombo.Size = new System.Drawing.Size(186, 25);
            this.outputCaseCombo.TabIndex = 2;
            this.outputCaseCombo.SelectedIndexChanged += new System.EventHandler(this.outputCaseCombo_SelectedIndexChanged);
            // 
            // inputText
            // 
            this.inputText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.inputText.Location = new System.Drawing.Point(12, 54);
            this.inputText.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.inputText.Multiline = true;
            this.inputText.Name = "inputText";
            this.inputText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.inputText.Size = new System.Drawing.Size(425, 304);
            this.inputText.TabIndex = 3;
            this.inputText.WordWrap = false;
            // 
            // outputText
            // 
            this.outputText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.outputText.BackColor = System.Drawing.SystemColors.Window;
            this.outputText.Location = new System.Drawing.Point(443, 54);
            this.outputText.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.outputText.Multiline = true;
            this.outputText.Name = "outputText";
            this.outputText.ReadOnly = true;
            this.outputText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.outputText.Size = new System.Drawing.Size(425, 304);
            this.outputText.TabIndex = 4;
            this.outputText.WordWrap = false;
            // 
            // leadingLabel
            // 
            this.leadingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.leadingLabel.AutoSize = true;
            this.leadingLabel.Location = new System.Drawing.Point(24, 368);
            this.leadingLabel.Name = "leadingLabel";
            this.leadingLabel.Size = new System.Drawing.Size(93, 17);
            this.leadingLabel.TabIndex = 5;
            this.leadingLabel.Text = "Leading Table:";
            // 
            // leadingText
            // 
            this.leadingText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.leadingText.Location = new System.Drawing.Point(132, 365);
            this.leadingText.Name = "leadingText";
            this.leadingText.Size = new System.Drawing.Size(286, 23);
            this.leadingText.TabIndex = 6;
            // 
            // hintLabel
            // 
            this.hintLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.hintLabel.AutoSize = true;
            this.hintLabel.Location = new System.Drawing.Point(24, 397);
            this.hintLabel.Name = "hintLabel";
            this.hintLabel.Size = new System.Drawing.Size(34, 17);
            this.hintLabel.TabIndex = 7;
            this.hintLabel.Text = "Hint:";
            // 
            // hintText
            // 
            this.hintText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.hintText.Location = new System.Drawing.Point(132, 394);
            this.hintText.Name = "hintText";
            this.hintText.Size = new System.Drawing.Size(286, 23);
            this.hintText.TabIndex = 8;
            // 
            // indexNameLabel
            // 
            this.indexNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.indexNameLabel.AutoSize = true;
            this.indexNameLabel.Location = new System.Drawing.Point(24, 426);
            this.indexNameLabel.Name = "indexNameLabel";
            this.indexNameLabel.Size = new System.Drawing.Size(82, 17);
            this.indexNameLabel.TabIndex = 9;
            this.indexNameLabel.Text = "Index Name:";
            // 
            // indexNameText
            // 
            this.indexNameText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.indexNameText.Location = new System.Drawing.Point(132, 423);
            this.indexNameText.Name = "indexNameText";
            this.indexNameText.Size = new System.Drawing.Size(286, 23);
            this.indexNameText.TabIndex = 10;
            // 
            // mainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 462);
            this.Controls.Add(this.indexNameText);
            this.Controls.Add(this.leadingLabel);
            this.Controls.Add(this.hintText);
            this.Controls.Add(this.indexNameLabel);
            this.Controls.Add(this.leadingText);
            this.Controls.Add(this.hintLabel);
            this.Controls.Add(this.outputText);
            this.Controls.Add(this.inputText);
            this.Controls.Add(this.outputCaseCombo);
            this.Controls.Add(this.transferButton);
            this.Controls.Add(this.inputCaseCombo);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "mainForm";
            this.Text = "SQL Rewrite";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
