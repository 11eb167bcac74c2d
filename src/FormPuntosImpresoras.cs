using System.Drawing.Printing;

namespace Server_Printer
{
    // Lista los puntos de impresion de la base y la impresora de cada uno;
    // guarda en el API los puntos cuya impresora cambio.
    sealed class FormPuntosImpresoras : Form
    {
        #region Campos

        private readonly ApiPosClient _api;
        private List<PuntoImpresionRecord> _puntos = new();
        private DataGridView dgvPuntos;
        private DataGridViewTextBoxColumn colPunto;
        private DataGridViewComboBoxColumn colImpresora;
        private Panel pnlBotones;
        private Button btnGuardar;
        private Button btnCerrar;
        #endregion

        #region Constructor
        internal FormPuntosImpresoras(PrinterSettingsModel settings)
        {
            InitializeComponent();
            _api = new ApiPosClient(settings);
            Text = $"Puntos de impresion - {settings.DbBase}";
        }
        #endregion

        #region Cargar y guardar
        private async void FormPuntosImpresoras_Load(object? sender, EventArgs e)
        {
            try
            {
                _puntos = await _api.GetAsync<PuntoImpresionRecord>("PuntosImpresion");
                colImpresora.Items.AddRange(PrinterSettings.InstalledPrinters.Cast<string>()
                    .Concat(_puntos.Select(punto => punto.impresora ?? string.Empty))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToArray());
                foreach (var punto in _puntos)
                {
                    dgvPuntos.Rows.Add(punto.nombre, punto.impresora ?? string.Empty);
                }

                btnGuardar.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.GetBaseException().Message, "Puntos de impresion", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private async void btnGuardar_Click(object? sender, EventArgs e)
        {
            btnGuardar.Enabled = false;
            try
            {
                for (var i = 0; i < _puntos.Count; i++)
                {
                    var impresora = dgvPuntos.Rows[i].Cells[colImpresora.Index].Value as string ?? string.Empty;
                    if (!string.Equals(impresora, _puntos[i].impresora ?? string.Empty, StringComparison.Ordinal))
                    {
                        await _api.PatchAsync("PuntosImpresion", _puntos[i].id, new { impresora });
                        _puntos[i].impresora = impresora;
                    }
                }

                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                btnGuardar.Enabled = true;
                MessageBox.Show(ex.GetBaseException().Message, "Puntos de impresion", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Diseñador
        private void InitializeComponent()
        {
            dgvPuntos = new DataGridView();
            colPunto = new DataGridViewTextBoxColumn();
            colImpresora = new DataGridViewComboBoxColumn();
            pnlBotones = new Panel();
            btnGuardar = new Button();
            btnCerrar = new Button();
            ((System.ComponentModel.ISupportInitialize)dgvPuntos).BeginInit();
            pnlBotones.SuspendLayout();
            SuspendLayout();
            // 
            // dgvPuntos
            // 
            dgvPuntos.AllowUserToAddRows = false;
            dgvPuntos.AllowUserToDeleteRows = false;
            dgvPuntos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvPuntos.Columns.AddRange(colPunto, colImpresora);
            dgvPuntos.Dock = DockStyle.Fill;
            dgvPuntos.Name = "dgvPuntos";
            dgvPuntos.RowHeadersVisible = false;
            dgvPuntos.TabIndex = 0;
            // 
            // colPunto
            // 
            colPunto.HeaderText = "Punto";
            colPunto.Name = "colPunto";
            colPunto.ReadOnly = true;
            // 
            // colImpresora
            // 
            colImpresora.HeaderText = "Impresora";
            colImpresora.Name = "colImpresora";
            // 
            // pnlBotones
            // 
            pnlBotones.Controls.Add(btnGuardar);
            pnlBotones.Controls.Add(btnCerrar);
            pnlBotones.Dock = DockStyle.Bottom;
            pnlBotones.Name = "pnlBotones";
            pnlBotones.Size = new Size(460, 48);
            pnlBotones.TabIndex = 1;
            // 
            // btnGuardar
            // 
            btnGuardar.Enabled = false;
            btnGuardar.Location = new Point(258, 10);
            btnGuardar.Name = "btnGuardar";
            btnGuardar.Size = new Size(90, 29);
            btnGuardar.TabIndex = 0;
            btnGuardar.Text = "Guardar";
            btnGuardar.UseVisualStyleBackColor = true;
            btnGuardar.Click += btnGuardar_Click;
            // 
            // btnCerrar
            // 
            btnCerrar.DialogResult = DialogResult.Cancel;
            btnCerrar.Location = new Point(354, 10);
            btnCerrar.Name = "btnCerrar";
            btnCerrar.Size = new Size(90, 29);
            btnCerrar.TabIndex = 1;
            btnCerrar.Text = "Cerrar";
            btnCerrar.UseVisualStyleBackColor = true;
            // 
            // FormPuntosImpresoras
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCerrar;
            ClientSize = new Size(460, 300);
            Controls.Add(dgvPuntos);
            Controls.Add(pnlBotones);
            MinimizeBox = false;
            Name = "FormPuntosImpresoras";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += FormPuntosImpresoras_Load;
            ((System.ComponentModel.ISupportInitialize)dgvPuntos).EndInit();
            pnlBotones.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
