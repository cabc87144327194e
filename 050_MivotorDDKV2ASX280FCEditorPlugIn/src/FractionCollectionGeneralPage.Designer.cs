namespace Mivotor.DDK.V2.ASX280FC.EditorPlugIn
{
    using Chromeleon.DDK.V2.InstrumentMethodEditor.Components;

    partial class FractionCollectionGeneralPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FractionCollectionGeneralPage));
            this.labelCollectMode = new System.Windows.Forms.Label();
            this.labelMovementMode = new System.Windows.Forms.Label();
            this.labelRack1 = new System.Windows.Forms.Label();
            this.labelRack2 = new System.Windows.Forms.Label();
            this.labelRack3 = new System.Windows.Forms.Label();
            this.labelRack4 = new System.Windows.Forms.Label();
            this.labelRack5 = new System.Windows.Forms.Label();
            this.labelRack6 = new System.Windows.Forms.Label();
            this.comboboxCollectMode = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.rangelabelCollectMode = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.comboboxMovementMode = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.rangelabelMovementMode = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.comboboxRack1 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.comboboxRack2 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.comboboxRack3 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.comboboxRack4 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.comboboxRack5 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.comboboxRack6 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.checkAutoMoveToRinsePos = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.SuspendLayout();
            // 
            // labelCollectMode
            // 
            resources.ApplyResources(this.labelCollectMode, "labelCollectMode");
            this.labelCollectMode.Name = "labelCollectMode";
            // 
            // comboboxCollectMode
            // 
            this.comboboxCollectMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboboxCollectMode.FormattingEnabled = true;
            resources.ApplyResources(this.comboboxCollectMode, "comboboxCollectMode");
            this.comboboxCollectMode.Name = "comboboxCollectMode";
            this.comboboxCollectMode.SymbolPath = "CollectMode";
            // 
            // rangelabelCollectMode
            // 
            resources.ApplyResources(this.rangelabelCollectMode, "rangelabelCollectMode");
            this.rangelabelCollectMode.Name = "rangelabelCollectMode";
            this.rangelabelCollectMode.SymbolPath = "CollectMode";
            // 
            // labelMovementMode
            // 
            resources.ApplyResources(this.labelMovementMode, "labelMovementMode");
            this.labelMovementMode.Name = "labelMovementMode";
            // 
            // comboboxMovementMode
            // 
            this.comboboxMovementMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboboxMovementMode.FormattingEnabled = true;
            resources.ApplyResources(this.comboboxMovementMode, "comboboxMovementMode");
            this.comboboxMovementMode.Name = "comboboxMovementMode";
            this.comboboxMovementMode.SymbolPath = "MovementMode";
            // 
            // rangelabelMovementMode
            // 
            resources.ApplyResources(this.rangelabelMovementMode, "rangelabelMovementMode");
            this.rangelabelMovementMode.Name = "rangelabelMovementMode";
            this.rangelabelMovementMode.SymbolPath = "MovementMode";
            // 
            // comboboxRack1
            // 
            this.comboboxRack1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboboxRack1.FormattingEnabled = true;
            resources.ApplyResources(this.comboboxRack1, "comboboxRack1");
            this.comboboxRack1.Name = "comboboxRack1";
            this.comboboxRack1.SymbolPath = "Rack1";
            this.comboboxRack1.SelectedIndexChanged += new System.EventHandler(this.comboboxRack_SelectedIndexChanged);
            // 
            // comboboxRack2
            // 
            this.comboboxRack2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboboxRack2.FormattingEnabled = true;
            resources.ApplyResources(this.comboboxRack2, "comboboxRack2");
            this.comboboxRack2.Name = "comboboxRack2";
            this.comboboxRack2.SymbolPath = "Rack2";
            this.comboboxRack2.SelectedIndexChanged += new System.EventHandler(this.comboboxRack_SelectedIndexChanged);
            // 
            // comboboxRack3
            // 
            this.comboboxRack3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboboxRack3.FormattingEnabled = true;
            resources.ApplyResources(this.comboboxRack3, "comboboxRack3");
            this.comboboxRack3.Name = "comboboxRack3";
            this.comboboxRack3.SymbolPath = "Rack3";
            this.comboboxRack3.SelectedIndexChanged += new System.EventHandler(this.comboboxRack_SelectedIndexChanged);
            // 
            // comboboxRack4
            // 
            this.comboboxRack4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboboxRack4.FormattingEnabled = true;
            resources.ApplyResources(this.comboboxRack4, "comboboxRack4");
            this.comboboxRack4.Name = "comboboxRack4";
            this.comboboxRack4.SymbolPath = "Rack4";
            this.comboboxRack4.SelectedIndexChanged += new System.EventHandler(this.comboboxRack_SelectedIndexChanged);
            // 
            // comboboxRack5
            // 
            this.comboboxRack5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboboxRack5.FormattingEnabled = true;
            resources.ApplyResources(this.comboboxRack5, "comboboxRack5");
            this.comboboxRack5.Name = "comboboxRack5";
            this.comboboxRack5.SymbolPath = "Rack5";
            this.comboboxRack5.SelectedIndexChanged += new System.EventHandler(this.comboboxRack_SelectedIndexChanged);
            // 
            // comboboxRack6
            // 
            this.comboboxRack6.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboboxRack6.FormattingEnabled = true;
            resources.ApplyResources(this.comboboxRack6, "comboboxRack6");
            this.comboboxRack6.Name = "comboboxRack6";
            this.comboboxRack6.SymbolPath = "Rack6";
            this.comboboxRack6.SelectedIndexChanged += new System.EventHandler(this.comboboxRack_SelectedIndexChanged);
            // 
            // labelRack1
            // 
            resources.ApplyResources(this.labelRack1, "labelRack1");
            this.labelRack1.Name = "labelRack1";
            // 
            // labelRack2
            // 
            resources.ApplyResources(this.labelRack2, "labelRack2");
            this.labelRack2.Name = "labelRack2";
            // 
            // labelRack3
            // 
            resources.ApplyResources(this.labelRack3, "labelRack3");
            this.labelRack3.Name = "labelRack3";
            // 
            // labelRack4
            // 
            resources.ApplyResources(this.labelRack4, "labelRack4");
            this.labelRack4.Name = "labelRack4";
            // 
            // labelRack5
            // 
            resources.ApplyResources(this.labelRack5, "labelRack5");
            this.labelRack5.Name = "labelRack5";
            // 
            // labelRack6
            // 
            resources.ApplyResources(this.labelRack6, "labelRack6");
            this.labelRack6.Name = "labelRack6";
            // 
            // checkAutoMoveToRinsePos
            // 
            resources.ApplyResources(this.checkAutoMoveToRinsePos, "checkAutoMoveToRinsePos");
            this.checkAutoMoveToRinsePos.Name = "checkAutoMoveToRinsePos";
            this.checkAutoMoveToRinsePos.SymbolPath = "MoveToRinsePosOnSeqEnd";
            this.checkAutoMoveToRinsePos.UseVisualStyleBackColor = true;
            // 
            // FractionCollectionGeneralPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelCollectMode);
            this.Controls.Add(this.comboboxCollectMode);
            this.Controls.Add(this.rangelabelCollectMode);
            this.Controls.Add(this.labelMovementMode);
            this.Controls.Add(this.comboboxMovementMode);
            this.Controls.Add(this.rangelabelMovementMode);
            this.Controls.Add(this.labelRack1);
            this.Controls.Add(this.labelRack2);
            this.Controls.Add(this.labelRack3);
            this.Controls.Add(this.labelRack4);
            this.Controls.Add(this.labelRack5);
            this.Controls.Add(this.labelRack6);
            this.Controls.Add(this.comboboxRack1);
            this.Controls.Add(this.comboboxRack2);
            this.Controls.Add(this.comboboxRack3);
            this.Controls.Add(this.comboboxRack4);
            this.Controls.Add(this.comboboxRack5);
            this.Controls.Add(this.comboboxRack6);
            this.Controls.Add(this.checkAutoMoveToRinsePos);
            this.Name = "FractionCollectionGeneralPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelCollectMode;
        private PropertyStepComboBox comboboxCollectMode;
        private PropertyRangeLabel rangelabelCollectMode;
        private System.Windows.Forms.Label labelMovementMode;
        private PropertyStepComboBox comboboxMovementMode;
        private PropertyRangeLabel rangelabelMovementMode;
        private PropertyStepComboBox comboboxRack1;
        private PropertyStepComboBox comboboxRack2;
        private PropertyStepComboBox comboboxRack3;
        private PropertyStepComboBox comboboxRack4;
        private PropertyStepComboBox comboboxRack5;
        private PropertyStepComboBox comboboxRack6;
        private System.Windows.Forms.Label labelRack1;
        private System.Windows.Forms.Label labelRack2;
        private System.Windows.Forms.Label labelRack3;
        private System.Windows.Forms.Label labelRack4;
        private System.Windows.Forms.Label labelRack5;
        private System.Windows.Forms.Label labelRack6;
        private PropertyStepCheckBox checkAutoMoveToRinsePos;

        #endregion Component Designer generated code
    }
}
