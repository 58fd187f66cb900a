/*
 * Holds one browser's name, install path and presence flag, and formats them as a list label.
 */
namespace ZalvoBex
{
    public class BrowserInfo
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool Installed { get; set; }

        public override string ToString()
        {
            // Installed sets both the leading mark and the suffix, so an installed "Edge" reads "✓
            // Edge (Ready)".
            return (Installed ? "✓ " : "✗ ") + Name + (Installed ? " (Ready)" : " (Not Detected)");
        }
    }
}
