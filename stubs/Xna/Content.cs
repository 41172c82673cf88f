// Stand-in for the XNA Framework 1.0 content manager: loads a texture from NAME.png, a font from the
// FontName and Size of NAME.spritefont and a model from NAME.x, relative to the exe's folder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        readonly List<IDisposable> loaded = new List<IDisposable>();

        public ContentManager(IServiceProvider serviceProvider) { }

        /// <summary>The full path of a file in the exe's folder; a missing file throws.</summary>
        internal static string TitleFile(string name)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string file = Path.Combine(folder, name.Replace('\\', Path.DirectorySeparatorChar));
            if (!File.Exists(file)) throw new FileNotFoundException("Content file not found: " + file, file);
            return file;
        }

        public T Load<T>(string assetName)
        {
            object asset;
            if (typeof(T) == typeof(Texture2D))
            {
                asset = new Texture2D(new Bitmap(TitleFile(assetName + ".png")));
            }
            else if (typeof(T) == typeof(SpriteFont))
            {
                XDocument description = XDocument.Load(TitleFile(assetName + ".spritefont"));
                string name = description.Root.Element("Asset").Element("FontName").Value;
                float size = float.Parse(description.Root.Element("Asset").Element("Size").Value, CultureInfo.InvariantCulture);
                asset = new SpriteFont(new Font(name, size));
            }
            else if (typeof(T) == typeof(Model))
            {
                File.ReadAllText(TitleFile(assetName + ".x"));
                asset = new Model();
            }
            else
            {
                throw new NotSupportedException("No loader for " + typeof(T).Name);
            }
            if (asset is IDisposable) loaded.Add((IDisposable)asset);
            return (T)asset;
        }

        public void Unload()
        {
            foreach (IDisposable asset in loaded) asset.Dispose();
            loaded.Clear();
        }
    }
}
