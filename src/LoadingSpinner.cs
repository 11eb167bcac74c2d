/*
 * Draws twelve dots on a circle, each with a different opacity. A WinForms timer advances a step
 * counter every 80 ms and repaints, so the brightest dot moves clockwise. Start and Stop only
 * toggle the timer.
 */
using System.Drawing.Drawing2D;

namespace Server_Printer
{
    // Indicador de carga del splash: puntos en circulo que giran mientras esta activo.
    sealed class LoadingSpinner : Control
    {
        private const int Segmentos = 12;
        private readonly System.Windows.Forms.Timer _timer = new() { Interval = 80 };
        private int _paso;

        public LoadingSpinner()
        {
            DoubleBuffered = true;
            _timer.Tick += (_, _) =>
            {
                // The step wraps within 0..11.
                _paso = (_paso + 1) % Segmentos;
                Invalidate();
            };
        }

        public void Start() => _timer.Start();

        public void Stop() => _timer.Stop();

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Subtracting 8 keeps the 10-pixel dots inside the control's bounds.
            var radio = Math.Min(Width, Height) / 2f - 8;
            for (var i = 0; i < Segmentos; i++)
            {
                var angulo = i * 2 * Math.PI / Segmentos;
                // The opacity rank runs from 1 to 12 and maps through integer math to alpha
                // 21..255. For example, with _paso 0, i=0 gets 255*1/12=21 and i=11 gets 255. The
                // faintest dot is always i=_paso.
                var alpha = 255 * ((i - _paso + Segmentos) % Segmentos + 1) / Segmentos;
                var x = Width / 2f + (float)(Math.Cos(angulo) * radio);
                var y = Height / 2f + (float)(Math.Sin(angulo) * radio);
                using var brush = new SolidBrush(Color.FromArgb(alpha, 17, 78, 146));
                e.Graphics.FillEllipse(brush, x - 5, y - 5, 10, 10);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is disposed here so its ticks stop once the control goes away.
                _timer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
