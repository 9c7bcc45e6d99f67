// Stand-in for the Live SDK's Microsoft.Live.Controls.SignInButton: a tap signs in at once with a Connected session; signed in, a tap signs out.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Live.Controls
{
    public enum BrandingType { Skydrive }

    // Once loaded it reports that no one is signed in; a tap then signs in, the next signs out (no session).
    public partial class SignInButton : Control
    {
        public static readonly DependencyProperty ClientIdProperty = DependencyProperty.Register("ClientId", typeof(string), typeof(SignInButton), null);
        public static readonly DependencyProperty ScopesProperty = DependencyProperty.Register("Scopes", typeof(string), typeof(SignInButton), null);
        public static readonly DependencyProperty BrandingProperty = DependencyProperty.Register("Branding", typeof(BrandingType), typeof(SignInButton), null);
        bool started;
        TextBlock label;
        LiveConnectSession session;

        public SignInButton()
        {
            Loaded += (s, e) =>
            {
                if (started) return;
                started = true;
                Raise(LiveConnectSessionStatus.Unknown, null);
            };
        }

        public string ClientId { get { return (string)GetValue(ClientIdProperty); } set { SetValue(ClientIdProperty, value); } }
        public string Scopes { get { return (string)GetValue(ScopesProperty); } set { SetValue(ScopesProperty, value); } }
        public BrandingType Branding { get { return (BrandingType)GetValue(BrandingProperty); } set { SetValue(BrandingProperty, value); } }
        public event EventHandler<LiveConnectSessionChangedEventArgs> SessionChanged;

        internal override UIElement DefaultTemplate() { return label = new TextBlock { Text = "Sign in" }; }

        /// <summary>
        /// ClientId and Scopes are never read in this stub, and no account service is contacted;
        /// the Live SDK button uses them to ask the user to sign in and grant those scopes.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            session = session == null ? new LiveConnectSession() : null;
            if (label != null) label.Text = session == null ? "Sign in" : "Sign out";
            Raise(session == null ? LiveConnectSessionStatus.Unknown : LiveConnectSessionStatus.Connected, session);
        }

        void Raise(LiveConnectSessionStatus status, LiveConnectSession session)
        {
            if (SessionChanged != null) SessionChanged(this, new LiveConnectSessionChangedEventArgs(status, session));
        }
    }
}
