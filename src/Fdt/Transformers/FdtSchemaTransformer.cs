using System;
using System.Diagnostics;
using System.Xml.Linq;

namespace Fdt.Transformers
{
    /// <summary>
    /// Base of every transformer: the protocols it serves, checked access to the XML it reads, the
    /// FDT 1.2.0 compatibility switch and tracing.
    /// </summary>
    /// <typeparam name="T">The kind of transformer. Its full name names the trace source, so a frame
    /// can configure the tracing of each kind through TraceSource.Initializing.</typeparam>
    public abstract class FdtSchemaTransformer<T>
    {
        private readonly TraceSource traceSource = new TraceSource(typeof(T).FullName);

        /// <summary>
        /// The protocol ids this transformer handles.
        /// </summary>
        public abstract Guid[] ProtocolId { get; }

        /// <summary>
        /// When set, the XML written is compatible with FDT 1.2.0. False by default.
        /// </summary>
        public bool Fdt120Compatibility { get; set; }

        /// <summary>
        /// Returns the direct child of the given name, which has no namespace.
        /// </summary>
        /// <exception cref="FdtXmlTransformationException">There is no such child.</exception>
        public static XElement GetElementWithCheck(XElement element, string name)
        {
            return GetElementWithCheck(element, XNamespace.None, name);
        }

        /// <summary>
        /// Returns the direct child of the given namespace and name.
        /// </summary>
        /// <exception cref="FdtXmlTransformationException">There is no such child.</exception>
        public static XElement GetElementWithCheck(XElement element, XNamespace ns, string name)
        {
            XElement child = element.Element(ns + name);
            if (child == null)
            {
                throw new FdtXmlTransformationException("The expected element '" + name + "' could not be found in element '" + element.Name.LocalName + "'.");
            }
            return child;
        }

        /// <summary>
        /// Returns the attribute of the given name, which has no namespace.
        /// </summary>
        /// <exception cref="FdtXmlTransformationException">There is no such attribute.</exception>
        public static XAttribute GetAttributeWithCheck(XElement element, string name)
        {
            return GetAttributeWithCheck(element, XNamespace.None, name);
        }

        /// <summary>
        /// Returns the attribute of the given namespace and name.
        /// </summary>
        /// <exception cref="FdtXmlTransformationException">There is no such attribute.</exception>
        public static XAttribute GetAttributeWithCheck(XElement element, XNamespace ns, string name)
        {
            XAttribute attribute = element.Attribute(ns + name);
            if (attribute == null)
            {
                throw new FdtXmlTransformationException("The expected attribute '" + name + "' could not be found in element '" + element.Name.LocalName + "'.");
            }
            return attribute;
        }

        /// <summary>
        /// Throws when the argument is null.
        /// </summary>
        /// <exception cref="ArgumentNullException">The argument is null.</exception>
        protected static void CheckForNull(object argument)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(nameof(argument));
            }
        }

        /// <summary>
        /// Writes a message to this kind of transformer's trace source. Documents (DataIo) are traced
        /// at verbose level.
        /// </summary>
        protected void TraceEvent(Fdt.Frame.TraceEventType eventType, string message)
        {
            System.Diagnostics.TraceEventType level;
            switch (eventType)
            {
                case Fdt.Frame.TraceEventType.Error:
                    level = System.Diagnostics.TraceEventType.Error;
                    break;
                case Fdt.Frame.TraceEventType.Warning:
                    level = System.Diagnostics.TraceEventType.Warning;
                    break;
                default:
                    level = System.Diagnostics.TraceEventType.Verbose;
                    break;
            }
            traceSource.TraceEvent(level, 0, message);
        }
    }
}
