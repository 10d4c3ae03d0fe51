namespace NorraNix
{
    using System;
    using System.Xml;
    using System.Windows.Markup;
    using System.IO;

    /// <summary>
    /// Copying helpers for objects and UI elements.
    /// </summary>
    public static class ObjectCopier
    {
        /// <summary>
        /// Perform a deep Copy of the object.
        /// </summary>
        /// <typeparam name="T">The type of object being copied.</typeparam>
        /// <param name="source">The object instance to copy.</param>
        /// <returns>The copied object.</returns>
        public static T Clone<T>(this T source)
        {
            // A null source passes this check and yields default(T).
            if (!object.ReferenceEquals(source, null) && !source.GetType().IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            // Produces a deep copy by serializing to memory and back. Every object reachable from
            // source must be [Serializable], or Serialize throws.
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// CLone a UI element
        /// </summary>
        /// <param name="orig">Original element</param>
        /// <returns>clone</returns>
        public static System.Windows.UIElement CloneUIElement(System.Windows.UIElement orig)
        {
            XmlWriter xw = null;
            StringReader sr = null;
            XmlReader xr = null;
            try
            {
                // A null element returns null before anything is allocated.
                if (orig == null) { return null; }

                // Write it to a stream
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Indent = true;
                xws.ConformanceLevel = ConformanceLevel.Fragment;
                xws.OmitXmlDeclaration = true;
                xws.NamespaceHandling = NamespaceHandling.OmitDuplicates;

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                xw = XmlWriter.Create(sb, xws);

                XamlDesignerSerializationManager dsm = new XamlDesignerSerializationManager(xw);
                // Expression mode writes bindings as markup expressions, so they survive the round
                // trip.
                dsm.XamlWriterMode = XamlWriterMode.Expression;
                XamlWriter.Save(orig, dsm);

                // Read it back from the (string?) stream
                sr = new StringReader(sb.ToString());
                xr = XmlReader.Create(sr, new XmlReaderSettings());

                // Must return ctrl
                return (System.Windows.UIElement)XamlReader.Load(xr);
            }
            finally
            {
                // Dispose XmlWriter
                if (xw != null)
                {
                    xw.Close();
                    xw = null;
                }
                // Dispose Reader
                if (sr != null)
                {
                    sr.Dispose();
                    sr = null;
                }
                // Dispose XmlReader
                if (xr != null)
                {
                    xr.Close();
                    xr = null;
                }
            }
        }
    }
}
