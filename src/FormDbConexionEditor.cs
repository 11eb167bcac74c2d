/*
 * Dialog that loads the DBConexion row on Load and shows it in a PropertyGrid. When Guardar is
 * pressed, it PATCHes the same edited object back. Guardar stays disabled until a load succeeds. A
 * successful save sets SavedRecord and closes with DialogResult.OK, while Cancelar or Esc closes
 * with Cancel.
 */
namespace Server_Printer
{
    // Edita la fila DBConexion de la base configurada y la guarda en el API.
    sealed class FormDbConexionEditor : Form
    {
        #region Campos

        private readonly ApiPosClient _api;
        private DbConexionRecord? _record;
        private PropertyGrid propertyGrid;
        private Panel pnlBotones;
        private Button btnGuardar;
        private Button btnCancelar;
        #endregion

        #region Propiedades
        /// <summary>
        /// This stays null unless a save succeeded.
        /// </summary>
        public DbConexionRecord? SavedRecord { get; private set; }
        #endregion

        #region Constructor
        internal FormDbConexionEditor(PrinterSettingsModel settings)
        {
            InitializeComponent();
            _api = new ApiPosClient(settings);
            Text = $"DBConexion - {settings.DbBase}";
        }
        #endregion

        #region Cargar y guardar
        private async void FormDbConexionEditor_Load(object? sender, EventArgs e)
        {
            try
            {
                _record = await _api.GetDbConexionAsync();
                // The grid edits this instance directly, so the object saved later already holds
                // the user's changes.
                propertyGrid.SelectedObject = _record;
                btnGuardar.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.GetBaseException().Message, "DBConexion", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private async void btnGuardar_Click(object? sender, EventArgs e)
        {
            if (_record is null)
            {
                return;
            }

            // The button is disabled to block a second PATCH while one is in flight. It is
            // re-enabled only on failure.
            btnGuardar.Enabled = false;
            try
            {
                await _api.PatchAsync("DBConexion", _record.id, _record);
                SavedRecord = _record;
                // Setting DialogResult closes a modal form.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                btnGuardar.Enabled = true;
                MessageBox.Show(ex.GetBaseException().Message, "DBConexion", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Diseñador
        private void InitializeComponent()
        {
            propertyGrid = new PropertyGrid();
            pnlBotones = new Panel();
            btnGuardar = new Button();
            btnCancelar = new Button();
            pnlBotones.SuspendLayout();
            SuspendLayout();
            // 
            // propertyGrid
            // 
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.Name = "propertyGrid";
            propertyGrid.PropertySort = PropertySort.Alphabetical;
            propertyGrid.TabIndex = 0;
            propertyGrid.ToolbarVisible = false;
            // 
            // pnlBotones
            // 
            pnlBotones.Controls.Add(btnGuardar);
            pnlBotones.Controls.Add(btnCancelar);
            pnlBotones.Dock = DockStyle.Bottom;
            pnlBotones.Name = "pnlBotones";
            pnlBotones.Size = new Size(420, 48);
            pnlBotones.TabIndex = 1;
            // 
            // btnGuardar
            // 
            btnGuardar.Enabled = false;
            btnGuardar.Location = new Point(218, 10);
            btnGuardar.Name = "btnGuardar";
            btnGuardar.Size = new Size(90, 29);
            btnGuardar.TabIndex = 0;
            btnGuardar.Text = "Guardar";
            btnGuardar.UseVisualStyleBackColor = true;
            btnGuardar.Click += btnGuardar_Click;
            // 
            // btnCancelar
            // 
            btnCancelar.DialogResult = DialogResult.Cancel;
            btnCancelar.Location = new Point(314, 10);
            btnCancelar.Name = "btnCancelar";
            btnCancelar.Size = new Size(90, 29);
            btnCancelar.TabIndex = 1;
            btnCancelar.Text = "Cancelar";
            btnCancelar.UseVisualStyleBackColor = true;
            // 
            // FormDbConexionEditor
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancelar;
            ClientSize = new Size(420, 480);
            Controls.Add(propertyGrid);
            Controls.Add(pnlBotones);
            MinimizeBox = false;
            Name = "FormDbConexionEditor";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += FormDbConexionEditor_Load;
            pnlBotones.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
