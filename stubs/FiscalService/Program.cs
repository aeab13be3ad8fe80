// Stand-in for the tax authority's fiscalisation SOAP service (unreachable from here), used by tests and examples.
// It checks each request (SOAPAction, XML signature, IIC/IICSignature of invoices) and answers with a new code or a SOAP fault.
// Start: dotnet FiscalService.dll --urls https://localhost:8443 --cert localhost.crt --key localhost.key
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;

// Handle loads the posted body, requires a SOAP 1.1 body element that is one of three Register
// requests in the schema namespace and matches the SOAPAction, then checks its enveloped signature
// against the certificate in KeyInfo; CheckInvoice also verifies IICSignature over the pipe-joined
// IKOF input and compares IIC with its MD5. A failed check throws Refusal, which the endpoint
// turns into a status 500 SOAP fault carrying the code. A passing request gets a response echoing
// the request's header UUID, with a random code: from NewTcrCode for RegisterTCR, otherwise a
// GUID. With --cert and --key given, Kestrel serves HTTPS with that PEM certificate.
const string SchemaNs = "https://efi.tax.gov.me/fs/schema";
const string ActionPrefix = "https://efi.tax.gov.me/fs/";
XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", fs = SchemaNs;
var inv = CultureInfo.InvariantCulture;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
string certFile = builder.Configuration["cert"], keyFile = builder.Configuration["key"];
if (certFile != null)
{
    var tls = X509Certificate2.CreateFromPemFile(certFile, keyFile);
    builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = tls));
}
var app = builder.Build();
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("FiscalService listening on " + string.Join(", ", app.Urls)));

app.MapPost("/fs-v1", async (HttpContext ctx) =>
{
    XElement answer;
    int status = 200;
    try
    {
        var ms = new MemoryStream();
        await ctx.Request.Body.CopyToAsync(ms);
        ms.Position = 0;
        answer = Handle(ms, ctx.Request.Headers["SOAPAction"].ToString().Trim().Trim('"'));
    }
    catch (Refusal r)
    {
        status = 500;
        answer = new XElement(soap + "Fault", new XElement("faultcode", "s:Server"), new XElement("faultstring", r.Message),
            new XElement("detail", new XElement("code", r.Code)));
    }
    var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", soap.NamespaceName), new XElement(soap + "Body", answer));
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = "text/xml; charset=utf-8";
    await ctx.Response.WriteAsync(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8);
});
app.Run();

XElement Handle(Stream body, string action)
{
    var doc = new XmlDocument { PreserveWhitespace = true };
    try { doc.Load(body); }
    catch (XmlException e) { throw new Refusal(10, "The request is not well-formed XML: " + e.Message); }
    var ns = new XmlNamespaceManager(doc.NameTable);
    ns.AddNamespace("s", soap.NamespaceName);
    ns.AddNamespace("fs", SchemaNs);
    ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
    var root = doc.SelectSingleNode("/s:Envelope/s:Body/*", ns) as XmlElement;
    if (root == null)
        throw new Refusal(10, "The request has no SOAP 1.1 Envelope/Body with a request element.");
    string op = root.LocalName.EndsWith("Request") ? root.LocalName[..^"Request".Length] : "";
    if (root.NamespaceURI != SchemaNs || !(op is "RegisterTCR" or "RegisterCashDeposit" or "RegisterInvoice"))
        throw new Refusal(11, $"Unknown request element {{{root.NamespaceURI}}}{root.LocalName}.");
    if (action != ActionPrefix + op)
        throw new Refusal(12, $"SOAPAction '{action}' does not match the request element {root.LocalName}.");

    // Enveloped XML signature of the request root, with the certificate from KeyInfo.
    var sigElement = root.SelectSingleNode("ds:Signature", ns) as XmlElement;
    if (sigElement == null)
        throw new Refusal(20, "The request is not signed: no Signature element.");
    var signed = new SignedXml(doc);
    X509Certificate2 cert;
    try
    {
        signed.LoadXml(sigElement);
        cert = signed.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<X509Certificate2>()).FirstOrDefault();
    }
    catch (CryptographicException e) { throw new Refusal(21, "The Signature element cannot be read: " + e.Message); }
    if (cert == null)
        throw new Refusal(22, "The Signature has no certificate in KeyInfo/X509Data.");
    if (root.GetAttribute("Id") != "Request" || signed.SignedInfo.References.Count != 1
        || ((Reference)signed.SignedInfo.References[0]).Uri != "#Request")
        throw new Refusal(23, "The Signature must have one Reference to #Request, the request element with Id=\"Request\".");
    bool valid;
    try { valid = signed.CheckSignature(cert, true); }
    catch (CryptographicException e) { throw new Refusal(24, "The signature cannot be verified: " + e.Message); }
    if (!valid)
        throw new Refusal(24, "The XML signature of the request is not valid.");

    var header = root.SelectSingleNode("fs:Header", ns) as XmlElement;
    if (header == null)
        throw new Refusal(30, "The request has no Header.");
    string code = op switch
    {
        "RegisterTCR" => NewTcrCode(),
        "RegisterInvoice" => CheckInvoice(root.SelectSingleNode("fs:Invoice", ns) as XmlElement, cert, ns),
        _ => Guid.NewGuid().ToString(),
    };
    return new XElement(fs + (op + "Response"), new XAttribute("Id", "Response"), new XAttribute("Version", "1"),
        new XElement(fs + "Header", new XAttribute("UUID", Guid.NewGuid().ToString()), new XAttribute("RequestUUID", header.GetAttribute("UUID")),
            new XAttribute("SendDateTime", DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", inv))),
        new XElement(fs + op switch { "RegisterTCR" => "TCRCode", "RegisterCashDeposit" => "FCDC", _ => "FIC" }, code));
}

// Checks IICSignature over the IKOF input and IIC against it; returns a new FIC.
string CheckInvoice(XmlElement invoice, X509Certificate2 cert, XmlNamespaceManager ns)
{
    if (invoice == null)
        throw new Refusal(40, "The request has no Invoice.");
    string input;
    try
    {
        var seller = (XmlElement)invoice.SelectSingleNode("fs:Seller", ns);
        input = string.Join("|", seller.GetAttribute("IDNum"),
            DateTimeOffset.Parse(invoice.GetAttribute("IssueDateTime"), inv).ToString("yyyy-MM-ddTHH:mm:sszzz", inv),
            invoice.GetAttribute("InvOrdNum"), invoice.GetAttribute("BusinUnitCode"), invoice.GetAttribute("TCRCode"),
            invoice.GetAttribute("SoftCode"), decimal.Parse(invoice.GetAttribute("TotPrice"), inv).ToString("0.00", inv));
    }
    catch (Exception e) when (e is FormatException or NullReferenceException)
    {
        throw new Refusal(41, "The invoice lacks fields of the IKOF input (Seller IDNum, IssueDateTime, TotPrice ...): " + e.Message);
    }
    byte[] sig;
    try { sig = Convert.FromHexString(invoice.GetAttribute("IICSignature")); }
    catch (FormatException) { throw new Refusal(42, "IICSignature is not hexadecimal."); }
    if (sig.Length == 0 || !cert.GetRSAPublicKey().VerifyData(Encoding.ASCII.GetBytes(input), sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
        throw new Refusal(43, $"IICSignature does not verify over the IKOF input '{input}' with the signing certificate.");
    if (invoice.GetAttribute("IIC") != Convert.ToHexString(MD5.HashData(sig)))
        throw new Refusal(44, "IIC is not the MD5 of IICSignature.");
    return Guid.NewGuid().ToString();
}

static string NewTcrCode()
{
    string L() => new string(new[] { (char)('a' + Random.Shared.Next(26)), (char)('a' + Random.Shared.Next(26)) });
    string D() => Random.Shared.Next(1000).ToString("000");
    return L() + D() + L() + D();
}

class Refusal(int code, string message) : Exception(message)
{
    public int Code { get; } = code;
}
