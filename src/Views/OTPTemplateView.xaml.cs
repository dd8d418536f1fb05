/*
 * Six entry boxes, Pin1 through Pin6, work as one one-time-code field. When a box gets text, its
 * handler moves focus to the next box, or drops focus if it is the last box. The handler then
 * rebuilds Pin by joining all six texts, and the binding pushes Pin out to its source. A
 * "CLEAR_OTP" message empties every box and refocuses the first box.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPTemplateView : ContentView
    {
        /// <summary>
        /// Defaults to null, but the constructor sets it to an empty string; OneWayToSource means
        /// the view writes to the binding source and never reads it back.
        /// </summary>
        public static BindableProperty PinProperty = BindableProperty.Create("Pin", typeof(string), typeof(OTPTemplateView), null, BindingMode.OneWayToSource);

        public string Pin
        {
            get { return (string)GetValue(PinProperty); }
            set
            {
                // An unchanged value, such as resetting an already empty Pin after a clear, skips
                // both the write and the notification.
                if (string.Equals(Pin, value, StringComparison.Ordinal)) return;
                SetValue(PinProperty, value);
                OnPropertyChanged();
            }
        }

        public OTPTemplateView()
        {
            InitializeComponent();
            Pin = string.Empty;

            Pin1.TextChanged += Pin1_TextChanged;
            Pin2.TextChanged += Pin2_TextChanged;
            Pin3.TextChanged += Pin3_TextChanged;
            Pin4.TextChanged += Pin4_TextChanged;
            Pin5.TextChanged += Pin5_TextChanged;
            Pin6.TextChanged += Pin6_TextChanged;

            // This runs on every layout pass; focus goes to the first box only while no digit is
            // entered, so a relayout while typing leaves the focus where it is.
            LayoutChanged += (s, e) =>
            {
                if (string.IsNullOrEmpty(Pin))
                    Pin1.Focus();
            };

            // Clearing each box fires its handler, which recomputes Pin; empty text never moves
            // focus, so focus is set explicitly at the end.
            MessagingCenter.Subscribe<object>(this, "CLEAR_OTP", delegate (object sender)
            {
                Pin6.Text = "";
                Pin5.Text = "";
                Pin4.Text = "";
                Pin3.Text = "";
                Pin2.Text = "";
                Pin1.Text = "";
                Pin = string.Empty;
                Pin1.Focus();
            });
        }

        private void Pin6_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The last box has no successor, so once filled it releases focus instead of passing
            // it on.
            if (Pin6.Text.Length > 0)
            {
                Pin6.Unfocus();
            }
            // With Pin1 "1", Pin2 "2", Pin3 "4" and the rest empty, Pin becomes "124"; empty boxes
            // drop out, so the length counts filled boxes, not positions.
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
        }

        private void Pin5_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Pin5.Text.Length > 0)
            {
                Pin6.Focus();
            }
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
        }

        private void Pin4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Pin4.Text.Length > 0)
            {
                Pin5.Focus();
            }
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
        }

        private void Pin3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Pin3.Text.Length > 0)
            {
                Pin4.Focus();
            }
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
        }

        private void Pin2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Pin2.Text.Length > 0)
            {
                Pin3.Focus();
            }
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
        }

        private void Pin1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Pin1.Text.Length > 0)
            {
                Pin2.Focus();
            }
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
        }
    }
}
