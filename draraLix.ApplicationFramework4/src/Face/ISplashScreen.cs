/*
 * Controls a splash screen: showing and closing it, and setting its text, text position and RGB
 * colour.
 */
namespace draraLix.ApplicationFramework4.Face
{
    public interface ISplashScreen
    {
        void ShowDialog();

        void Close();

        bool IsClosed { get;  }

        void SetText(string text);

        void SetTextPos(int x, int y);

        void SetTextColor(int rgb);
    }
}
