using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace BelvaTra
{
    public partial class UC_MessagePopup : UserControl
    {
        readonly int _padding = 14;
        readonly int _maxWidth = 520;   // 팝업 최대 가로
        readonly int _minWidth = 220;   // 팝업 최소 가로
        readonly int _minHeight = 80;   // 팝업 최소 높이

        public UC_MessagePopup()
        {
            InitializeComponent();

            // Stays hidden until ShowOn. TabStop lets Focus take keyboard input, so Escape reaches
            // KeyDown.
            Visible = false;        // 처음엔 숨김
            DoubleBuffered = true;
            TabStop = true;

            // 폰트/여백 세팅
            lblMessage.Font = new Font("Malgun Gothic", 10F, FontStyle.Regular);

            // 클릭/키로 닫기
            lblMessage.Click += (s, e) => ClosePopup();
            this.Click += (s, e) => ClosePopup();
            this.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape) { ClosePopup(); e.Handled = true; }
            };

            // 타이머 닫기
            timerClose.Tick += (s, e) =>
            {
                // Stopped first so the tick cannot fire again during the close.
                timerClose.Stop();
                ClosePopup();
            };
        }

        /// <summary>
        /// parent 컨트롤 위에 메시지 팝업을 띄움 (Moveable/Close 버튼 없이)
        /// </summary>
        /// <param name="parent">팝업을 올릴 부모 컨트롤 (예: CurrentFormLoader)</param>
        /// <param name="message">표시할 텍스트</param>
        /// <param name="durationMs">자동 닫힘 시간(ms). 0이면 자동 닫힘 안함</param>
        public void ShowOn(Control parent, string message, int durationMs)
        {
            if (parent == null) throw new ArgumentNullException(nameof(parent));
            // A null message shows as empty text.
            if (message == null) message = "";

            // 부모에 없으면 부모에 붙이고 최상단으로
            if (this.Parent != parent)
            {
                // Detached from any previous parent before being moved onto this one.
                if (this.Parent != null)
                    this.Parent.Controls.Remove(this);

                parent.Controls.Add(this);
                this.BringToFront();
            }

            SetMessageAndResize(parent, message);
            CenterToParent(parent);

            this.Visible = true;
            this.BringToFront();
            this.Focus();

            // 타이머
            if (durationMs > 0)
            {
                // Restarting resets the countdown when ShowOn is called again. A zero or negative
                // duration starts no timer.
                timerClose.Stop();
                timerClose.Interval = durationMs;
                timerClose.Start();
            }
        }

        /// <summary>
        /// Disposes the control, so a closed popup cannot be shown again and each message needs a
        /// new instance.
        /// </summary>
        public void ClosePopup()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(ClosePopup));
                return;
            }

            timerClose.Stop();

            this.Visible = false;

            // 부모에서 분리하고 소멸
            if (this.Parent != null)
                this.Parent.Controls.Remove(this);

            if (!this.IsDisposed)
                this.Dispose();
        }

        void SetMessageAndResize(Control parent, string message)
        {
            // Turns the two-character sequence backslash-n into a real line break, so "A\\nB"
            // shows on two lines.
            message = message.Replace("\\n", "\n");

            lblMessage.Text = message;

            // Width cap is the parent width minus 40, at least 200 and at most 520. A parent 400
            // wide gives 360, so the label may grow to 360 - 28 = 332. A MaximumSize height of 0
            // leaves the height unlimited.
            int maxContentWidth = Math.Max(200, parent.ClientSize.Width - 40);
            int effectiveMaxWidth = Math.Min(_maxWidth, maxContentWidth);

            // 라벨이 "늘어날 수 있는" 최대 폭 기준으로 측정 (폭 고정 X)
            lblMessage.MaximumSize = new Size(effectiveMaxWidth - _padding * 2, 0);

            // 🔹 여기부터: 폰트 포함해서 "실제 텍스트 크기"로 계산
            var measureSize = new Size(lblMessage.MaximumSize.Width, int.MaxValue);

            // 개행 있으면 가장 긴 한 줄 기준
            string lineForMeasure = "";
            int idx = message.IndexOf('\n');
            if (idx == -1)
            {
                lineForMeasure = message;
            }
            else
            {
                // Blank lines are dropped. The longest line by character count sets the measured
                // width.
                var parts = message.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // 가장 긴 줄 찾기 (LINQ 없으면 for문으로)
                lineForMeasure = parts.Aggregate("", (max, cur) => cur.Length > max.Length ? cur : max);
            }

            var textSize = TextRenderer.MeasureText(
                lineForMeasure,
                lblMessage.Font,
                measureSize,
                TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl
            );

            // Example: a measured 150×20 becomes 178×48 with padding, then is raised to the 220×80
            // minimums. The height is measured on the whole message, so every line fits.
            int labelW = Math.Min(textSize.Width, lblMessage.MaximumSize.Width);
            int labelH = TextRenderer.MeasureText(message, lblMessage.Font, measureSize,
                TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl).Height;

            // 🔹 팝업 폭 = 텍스트폭 + 패딩 (이제 진짜 글자 길이 반영됨)
            int popupW = Math.Max(_minWidth, labelW + _padding * 2);
            popupW = Math.Min(popupW, effectiveMaxWidth);

            int popupH = Math.Max(_minHeight, labelH + _padding * 2);
            popupH = Math.Max(popupH, _padding * 2);

            Size = new Size(popupW, popupH);

            int labelAreaW = Width - _padding * 2;
            int labelAreaH = Height - _padding * 2;

            // The label fills the area inside the padding, and its MiddleCenter alignment centres
            // the text.
            lblMessage.Location = new Point(_padding, _padding);
            lblMessage.Size = new Size(labelAreaW, labelAreaH);
        }



        void CenterToParent(Control parent)
        {
            int x = (parent.ClientSize.Width - Width) / 2;
            int y = (parent.ClientSize.Height - Height) / 2;

            // Clamped so a popup wider or taller than the parent keeps its top-left corner
            // visible.
            if (x < 0) x = 0;
            if (y < 0) y = 0;

            Location = new Point(x, y);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // 테두리만 살짝
            using (Pen p = new Pen(Color.Gray, 1))
            {
                Rectangle rect = ClientRectangle;
                // DrawRectangle draws one pixel past the given size, so shrinking keeps the right
                // and bottom edges inside the control.
                rect.Width -= 1;
                rect.Height -= 1;
                e.Graphics.DrawRectangle(p, rect);
            }

        }
    }
}
