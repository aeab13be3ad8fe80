using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Albeno.Fiscal.Common
{
    public static class Extensions
    {
        /// <summary>
        /// Texts of a service that could not be reached or did not answer in time: .NET Framework
        /// (WCF, WebException, HttpClient) and Mono (WCF gives "System error." with a
        /// ConnectFailure or NameResolutionFailure inside, HttpClient the socket error).
        /// </summary>
        private static readonly string[] ConnectivityTexts =
        {
            "There was no endpoint listening",
            "timed out",
            "allotted timeout",
            "Unable to connect to the remote server",
            "The remote name could not be resolved",
            "The underlying connection was closed",
            "An error occurred while sending the request",
            "An error occurred while making the HTTP request",
            "A task was canceled",
            "Connection refused",
            "ConnectFailure",
            "NameResolutionFailure",
            "No such host is known",
        };

        /// <summary>
        /// XmlSerializer output with the XML declaration and the default xmlns:xsi and xmlns:xsd
        /// declarations on the root (Sign and Export rely on both), without indentation.
        /// </summary>
        public static string XmlSerializeToString<T>(this T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var sw = new StringWriter())
            {
                using (var xw = XmlWriter.Create(sw, new XmlWriterSettings { Indent = false }))
                {
                    serializer.Serialize(xw, value);
                }
                return sw.ToString();
            }
        }

        public static T XmlDeserializeFromString<T>(this string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var sr = new StringReader(xml))
            {
                return (T)serializer.Deserialize(sr);
            }
        }

        /// <summary>
        /// Rounds to the given number of decimals, midpoints away from zero.
        /// </summary>
        public static decimal ForceRound(this decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// True when the message says the service could not be reached or timed out, and for an
        /// empty message (direct mode leaves it empty when no answer came back).
        /// </summary>
        public static bool IsConnectivityProblem(this string message)
        {
            if (string.IsNullOrEmpty(message))
                return true;
            // Mono's WCF client reports a refused connection and an unknown host only so.
            if (message.Trim() == "System error.")
                return true;
            return ConnectivityTexts.Any(t => message.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
