/*
 * Lets the user reassign the printer of each print point. On Load it fetches the points from the
 * API, adds one grid row per point with the record kept in the row's Tag, and fills the combo with
 * the installed printers plus every printer already assigned. Selecting a row shows its printer in
 * the combo, and choosing a combo entry writes that printer into the current row's cell. Save
 * walks the rows in load order, patches only the points whose printer changed, updates the cached
 * records and closes with OK.
 */
using System.Drawing.Printing;

namespace Server_Printer
{
    // Lista los puntos de impresion de la base y la impresora de cada uno; la impresora del punto
    // seleccionado se elige entre las instaladas y Guardar envia al API los puntos que cambiaron.
    sealed class FormPuntosImpresoras : Form
    {
        #region Campos

        private readonly ApiPosClient _api;
        /// <summary>
        /// Holds the records in the same order as the grid rows, because Save reads row i and
        /// record i with the same index.
        /// </summary>
        private List<PuntoImpresionRecord> _puntos = new();
        private DataGridView dgvPuntos;
        private DataGridViewTextBoxColumn colPunto;
        private DataGridViewTextBoxColumn colImpresora;
        private Panel pnlBotones;
        private ComboBox cmbImpresora;
        private Button btnGuardar;
        private Button btnCerrar;
        #endregion

        #region Constructor
        internal FormPuntosImpresoras(PrinterSettingsModel settings)
        {
            InitializeComponent();
            _api = new ApiPosClient(settings);
            // The window title shows which database's points are being edited.
            Text = $"Puntos de impresion - {settings.DbBase}";
        }
        #endregion

        #region Cargar y guardar
        private async void FormPuntosImpresoras_Load(object? sender, EventArgs e)
        {
            try
            {
                _puntos = await _api.GetAsync<PuntoImpresionRecord>("PuntosImpresion");
                // Assigned printers are merged in so that a point whose printer is not installed
                // here still has a matching entry. Any point with no printer adds an empty entry.
                cmbImpresora.Items.AddRange(PrinterSettings.InstalledPrinters.Cast<string>()
                    .Concat(_puntos.Select(punto => punto.impresora ?? string.Empty))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToArray());
                foreach (var punto in _puntos)
                {
                    // Rows.Add returns the new row's index, and the row's Tag keeps the record
                    // that Save compares against and patches.
                    dgvPuntos.Rows[dgvPuntos.Rows.Add(punto.nombre, punto.impresora ?? string.Empty)].Tag = punto;
                }

                // Called by hand so the combo matches whichever row is current once filling ends.
                dgvPuntos_SelectionChanged(dgvPuntos, EventArgs.Empty);

                // Save stays disabled unless the load succeeded, so it never runs against an empty
                // list.
                btnGuardar.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.GetBaseException().Message, "Puntos de impresion", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void dgvPuntos_SelectionChanged(object? sender, EventArgs e)
        {
            // With no current row, SelectedItem is set to null.
            cmbImpresora.SelectedItem = dgvPuntos.CurrentRow?.Cells[colImpresora.Index].Value;
        }

        private void cmbImpresora_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // This also fires when SelectionChanged sets the combo, which only writes the row's
            // own value back.
            if (dgvPuntos.CurrentRow is not null && cmbImpresora.SelectedItem is string impresora)
            {
                dgvPuntos.CurrentRow.Cells[colImpresora.Index].Value = impresora;
            }
        }

        private async void btnGuardar_Click(object? sender, EventArgs e)
        {
            // Disabled while patches run so a second click cannot start an overlapping save.
            btnGuardar.Enabled = false;
            try
            {
                // Relies on the grid having exactly one row per record in load order. Users cannot
                // add or delete rows.
                for (var i = 0; i < _puntos.Count; i++)
                {
                    var punto = (PuntoImpresionRecord)dgvPuntos.Rows[i].Tag!;
                    var impresora = dgvPuntos.Rows[i].Cells[colImpresora.Index].Value as string ?? string.Empty;
                    // A null stored printer counts as empty, so untouched points without a printer
                    // are not patched.
                    if (!string.Equals(impresora, punto.impresora ?? string.Empty, StringComparison.Ordinal))
                    {
                        await _api.PatchAsync("PuntosImpresion", punto.id, new { impresora });
                        // The cache is updated so that a retry after a failure skips points that
                        // were already saved.
                        punto.impresora = impresora;
                    }
                }

                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Re-enabled so the user can retry the points still unsaved.
                btnGuardar.Enabled = true;
                MessageBox.Show(ex.GetBaseException().Message, "Puntos de impresion", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Diseñador
        /// <summary>
        /// The grid is ReadOnly, so printers change only through the combo. Cerrar is the
        /// CancelButton and returns Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            dgvPuntos = new DataGridView();
            colPunto = new DataGridViewTextBoxColumn();
            colImpresora = new DataGridViewTextBoxColumn();
            pnlBotones = new Panel();
            cmbImpresora = new ComboBox();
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
            dgvPuntos.MultiSelect = false;
            dgvPuntos.Name = "dgvPuntos";
            dgvPuntos.ReadOnly = true;
            dgvPuntos.RowHeadersVisible = false;
            dgvPuntos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvPuntos.TabIndex = 0;
            dgvPuntos.SelectionChanged += dgvPuntos_SelectionChanged;
            // 
            // colPunto
            // 
            colPunto.HeaderText = "Punto";
            colPunto.Name = "colPunto";
            // 
            // colImpresora
            // 
            colImpresora.HeaderText = "Impresora";
            colImpresora.Name = "colImpresora";
            // 
            // pnlBotones
            // 
            pnlBotones.Controls.Add(cmbImpresora);
            pnlBotones.Controls.Add(btnGuardar);
            pnlBotones.Controls.Add(btnCerrar);
            pnlBotones.Dock = DockStyle.Bottom;
            pnlBotones.Name = "pnlBotones";
            pnlBotones.Size = new Size(460, 48);
            pnlBotones.TabIndex = 1;
            // 
            // cmbImpresora
            // 
            cmbImpresora.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbImpresora.Location = new Point(12, 13);
            cmbImpresora.Name = "cmbImpresora";
            cmbImpresora.Size = new Size(230, 23);
            cmbImpresora.TabIndex = 0;
            cmbImpresora.SelectedIndexChanged += cmbImpresora_SelectedIndexChanged;
            // 
            // btnGuardar
            // 
            btnGuardar.Enabled = false;
            btnGuardar.Location = new Point(258, 10);
            btnGuardar.Name = "btnGuardar";
            btnGuardar.Size = new Size(90, 29);
            btnGuardar.TabIndex = 1;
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
            btnCerrar.TabIndex = 2;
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
