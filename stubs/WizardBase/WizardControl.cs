// Stand-in for the WizardBase Windows Forms wizard control library, which no registry serves.
// Written from the project's callers: only the members they call. The control shows one step at a
// time with a button row (help, eula, back, next, finish, cancel); Next and Back move between the
// steps, Next can be cancelled by its handler, and the last step shows Finish instead of Next.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WizardBase
{
    /// <summary>Event data whose handler can cancel the action; Sender is the wizard.</summary>
    public class GenericCancelEventArgs<T> : CancelEventArgs
    {
        public GenericCancelEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    public delegate void GenericCancelEventHandler<T>(object sender, GenericCancelEventArgs<T> e);

    /// <summary>One page of the wizard: a panel with a title, a subtitle and its pictures.</summary>
    public class WizardStep : Panel
    {
        public WizardStep()
        {
            Dock = DockStyle.Fill;
            BackColor = SystemColors.Window;
        }

        [DefaultValue("")]
        public string Title { get; set; }

        [DefaultValue("")]
        public string Subtitle { get; set; }

        /// <summary>Picture drawn along the step's left edge.</summary>
        public Image BindingImage { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (BindingImage != null)
            {
                e.Graphics.DrawImage(BindingImage, 0, 0, BindingImage.Width, Height);
            }
        }

        /// <summary>Draws the title (bold) and the subtitle at the top of the step.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int left = TitleLeft;
            if (!string.IsNullOrEmpty(Title))
            {
                using (Font bold = new Font(Font.FontFamily, Font.Size + 3, FontStyle.Bold))
                {
                    e.Graphics.DrawString(Title, bold, SystemBrushes.WindowText, left, 12);
                }
            }
            if (!string.IsNullOrEmpty(Subtitle))
            {
                e.Graphics.DrawString(Subtitle, Font, SystemBrushes.WindowText, left + 8, 36);
            }
        }

        /// <summary>Left edge of the title: beside the binding image.</summary>
        protected virtual int TitleLeft
        {
            get { return (BindingImage != null ? BindingImage.Width : 0) + 12; }
        }
    }

    /// <summary>First step, with an icon beside its title.</summary>
    public class StartStep : WizardStep
    {
        public Image Icon { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Icon != null)
            {
                e.Graphics.DrawImage(Icon, Width - Icon.Width - 12, 8, Icon.Width, Icon.Height);
            }
        }
    }

    /// <summary>A step between the first and the last one.</summary>
    public class IntermediateStep : WizardStep
    {
    }

    /// <summary>Last step.</summary>
    public class FinishStep : WizardStep
    {
    }

    public class WizardStepCollection : List<WizardStep>
    {
        private readonly WizardControl owner;

        internal WizardStepCollection(WizardControl owner)
        {
            this.owner = owner;
        }

        public new void AddRange(IEnumerable<WizardStep> steps)
        {
            base.AddRange(steps);
            owner.ShowStep(owner.CurrentStepIndex < 0 ? 0 : owner.CurrentStepIndex);
        }
    }

    public class WizardControl : UserControl
    {
        private readonly Panel stepHost = new Panel();
        private readonly FlowLayoutPanel buttonBar = new FlowLayoutPanel();
        private readonly Button helpButton = new Button();
        private readonly Button eulaButton = new Button();
        private readonly Button backButton = new Button();
        private readonly Button nextButton = new Button();
        private readonly Button finishButton = new Button();
        private readonly Button cancelButton = new Button();
        private bool nextButtonVisible = true;
        private bool finishButtonVisible = true;
        private bool backButtonVisible = true;

        public WizardControl()
        {
            CurrentStepIndex = -1;
            WizardSteps = new WizardStepCollection(this);

            buttonBar.Dock = DockStyle.Bottom;
            buttonBar.FlowDirection = FlowDirection.RightToLeft;
            buttonBar.Height = 40;
            buttonBar.Padding = new Padding(4);
            stepHost.Dock = DockStyle.Fill;

            helpButton.Text = "Help";
            eulaButton.Text = "Eula";
            backButton.Text = "< Back";
            nextButton.Text = "Next >";
            finishButton.Text = "Finish";
            cancelButton.Text = "Cancel";
            foreach (Button b in new[] { cancelButton, finishButton, nextButton, backButton, eulaButton, helpButton })
            {
                b.AutoSize = true;
                buttonBar.Controls.Add(b);
            }

            backButton.Click += delegate { GoBack(); };
            nextButton.Click += delegate { GoNext(); };
            finishButton.Click += delegate { OnFinishButtonClick(EventArgs.Empty); };
            cancelButton.Click += delegate { OnCancelButtonClick(EventArgs.Empty); };
            helpButton.Click += delegate { if (HelpButtonClick != null) HelpButtonClick(this, EventArgs.Empty); };
            eulaButton.Click += delegate { if (EulaButtonClick != null) EulaButtonClick(this, EventArgs.Empty); };

            Controls.Add(stepHost);
            Controls.Add(buttonBar);
        }

        public event EventHandler CancelButtonClick;
        public event EventHandler FinishButtonClick;
        public event EventHandler HelpButtonClick;
        public event EventHandler EulaButtonClick;
        public event GenericCancelEventHandler<WizardControl> NextButtonClick;
        public event GenericCancelEventHandler<WizardControl> BackButtonClick;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WizardStepCollection WizardSteps { get; private set; }

        /// <summary>Index of the step shown, -1 before any step is added.</summary>
        public int CurrentStepIndex { get; private set; }

        public string BackButtonText { get { return backButton.Text; } set { backButton.Text = value; } }
        public bool BackButtonEnabled { get { return backButton.Enabled; } set { backButton.Enabled = value; } }
        public bool BackButtonVisible { get { return backButtonVisible; } set { backButtonVisible = value; UpdateButtons(); } }

        public string NextButtonText { get { return nextButton.Text; } set { nextButton.Text = value; } }
        public bool NextButtonEnabled { get { return nextButton.Enabled; } set { nextButton.Enabled = value; } }
        public bool NextButtonVisible { get { return nextButtonVisible; } set { nextButtonVisible = value; UpdateButtons(); } }

        public string FinishButtonText { get { return finishButton.Text; } set { finishButton.Text = value; } }
        public bool FinishButtonEnabled { get { return finishButton.Enabled; } set { finishButton.Enabled = value; } }
        public bool FinishButtonVisible { get { return finishButtonVisible; } set { finishButtonVisible = value; UpdateButtons(); } }

        public string CancelButtonText { get { return cancelButton.Text; } set { cancelButton.Text = value; } }
        public bool CancelButtonEnabled { get { return cancelButton.Enabled; } set { cancelButton.Enabled = value; } }
        public bool CancelButtonVisible { get { return cancelButton.Visible; } set { cancelButton.Visible = value; } }

        public bool HelpButtonEnabled { get { return helpButton.Enabled; } set { helpButton.Enabled = value; } }
        public bool HelpButtonVisible { get { return helpButton.Visible; } set { helpButton.Visible = value; } }

        public string EulaButtonText { get { return eulaButton.Text; } set { eulaButton.Text = value; } }
        public bool EulaButtonEnabled { get { return eulaButton.Enabled; } set { eulaButton.Enabled = value; } }
        public bool EulaButtonVisible { get { return eulaButton.Visible; } set { eulaButton.Visible = value; } }

        /// <summary>Moves to the next step unless a NextButtonClick handler cancels.</summary>
        public void GoNext()
        {
            GenericCancelEventArgs<WizardControl> e = new GenericCancelEventArgs<WizardControl>(this);
            if (NextButtonClick != null)
            {
                NextButtonClick(this, e);
            }
            if (!e.Cancel && CurrentStepIndex < WizardSteps.Count - 1)
            {
                ShowStep(CurrentStepIndex + 1);
            }
        }

        /// <summary>Moves to the previous step unless a BackButtonClick handler cancels.</summary>
        public void GoBack()
        {
            GenericCancelEventArgs<WizardControl> e = new GenericCancelEventArgs<WizardControl>(this);
            if (BackButtonClick != null)
            {
                BackButtonClick(this, e);
            }
            if (!e.Cancel && CurrentStepIndex > 0)
            {
                ShowStep(CurrentStepIndex - 1);
            }
        }

        protected virtual void OnFinishButtonClick(EventArgs e)
        {
            if (FinishButtonClick != null)
            {
                FinishButtonClick(this, e);
            }
        }

        protected virtual void OnCancelButtonClick(EventArgs e)
        {
            if (CancelButtonClick != null)
            {
                CancelButtonClick(this, e);
            }
        }

        internal void ShowStep(int index)
        {
            if (index < 0 || index >= WizardSteps.Count)
            {
                return;
            }
            stepHost.Controls.Clear();
            WizardStep step = WizardSteps[index];
            step.Dock = DockStyle.Fill;
            stepHost.Controls.Add(step);
            CurrentStepIndex = index;
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            bool last = CurrentStepIndex >= 0 && CurrentStepIndex == WizardSteps.Count - 1;
            backButton.Visible = backButtonVisible && CurrentStepIndex > 0;
            nextButton.Visible = nextButtonVisible && !last;
            finishButton.Visible = finishButtonVisible && last;
        }
    }
}
