// Service reference to the tax authority's fiscalisation service (SOAP 1.1, document/literal,
// XmlSerializer), in the style svcutil generates, kept to the members this product uses.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.Xml.Serialization;

namespace Albeno.Fiscal.Common.FiscalServiceCG
{
    // FaultContract(typeof(XmlElement)) is not in the service description: under Mono a fault whose
    // detail matches no fault contract is read as ExceptionDetail and fails, losing the faultstring.
    [ServiceContract(Namespace = "https://efi.tax.gov.me/fs", ConfigurationName = "FiscalServiceCG.FiscalizationServicePortType")]
    public interface FiscalizationServicePortType
    {
        /// <summary>
        /// Each operation sends the bare request element as the SOAP body and reads the matching
        /// response element. ReplyAction "*" accepts the reply whatever its action header, and
        /// SupportFaults makes the XmlSerializer read fault detail too, here as a raw XmlElement.
        /// </summary>
        [OperationContract(Action = "https://efi.tax.gov.me/fs/RegisterTCR", ReplyAction = "*")]
        [FaultContract(typeof(XmlElement))]
        [XmlSerializerFormat(SupportFaults = true)]
        registerTCRResponse registerTCR(registerTCRRequest request);

        /// <summary>
        /// Same pattern as registerTCR: RegisterCashDepositRequest goes out and
        /// RegisterCashDepositResponse comes back.
        /// </summary>
        [OperationContract(Action = "https://efi.tax.gov.me/fs/RegisterCashDeposit", ReplyAction = "*")]
        [FaultContract(typeof(XmlElement))]
        [XmlSerializerFormat(SupportFaults = true)]
        registerCashDepositResponse registerCashDeposit(registerCashDepositRequest request);

        /// <summary>
        /// Same pattern for invoices; the reply element carries the FIC.
        /// </summary>
        [OperationContract(Action = "https://efi.tax.gov.me/fs/RegisterInvoice", ReplyAction = "*")]
        [FaultContract(typeof(XmlElement))]
        [XmlSerializerFormat(SupportFaults = true)]
        registerInvoiceResponse registerInvoice(registerInvoiceRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public partial class registerTCRRequest
    {
        /// <summary>
        /// With IsWrapped false, the single body member is written straight into the SOAP body as
        /// the RegisterTCRRequest element in the schema namespace, with no operation wrapper around
        /// it.
        /// </summary>
        [MessageBodyMember(Namespace = "https://efi.tax.gov.me/fs/schema", Order = 0)]
        public RegisterTCRRequest RegisterTCRRequest;
    }

    [MessageContract(IsWrapped = false)]
    public partial class registerTCRResponse
    {
        /// <summary>
        /// The reply is read the same way: the body's RegisterTCRResponse element is deserialised
        /// into this field.
        /// </summary>
        [MessageBodyMember(Namespace = "https://efi.tax.gov.me/fs/schema", Order = 0)]
        public RegisterTCRResponse RegisterTCRResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class registerCashDepositRequest
    {
        [MessageBodyMember(Namespace = "https://efi.tax.gov.me/fs/schema", Order = 0)]
        public RegisterCashDepositRequest RegisterCashDepositRequest;
    }

    [MessageContract(IsWrapped = false)]
    public partial class registerCashDepositResponse
    {
        [MessageBodyMember(Namespace = "https://efi.tax.gov.me/fs/schema", Order = 0)]
        public RegisterCashDepositResponse RegisterCashDepositResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class registerInvoiceRequest
    {
        [MessageBodyMember(Namespace = "https://efi.tax.gov.me/fs/schema", Order = 0)]
        public RegisterInvoiceRequest RegisterInvoiceRequest;
    }

    [MessageContract(IsWrapped = false)]
    public partial class registerInvoiceResponse
    {
        [MessageBodyMember(Namespace = "https://efi.tax.gov.me/fs/schema", Order = 0)]
        public RegisterInvoiceResponse RegisterInvoiceResponse;
    }

    public partial class FiscalizationServicePortTypeClient : ClientBase<FiscalizationServicePortType>, FiscalizationServicePortType
    {
        /// <summary>
        /// The caller supplies the binding and the address, so this client looks up no endpoint
        /// configuration.
        /// </summary>
        public FiscalizationServicePortTypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// The explicit interface implementations forward the message contracts to the channel and
        /// can only be reached through the interface.
        /// </summary>
        registerTCRResponse FiscalizationServicePortType.registerTCR(registerTCRRequest request)
        {
            return base.Channel.registerTCR(request);
        }

        /// <summary>
        /// Wraps the request in its message contract, sends it through the explicit implementation
        /// and returns the unwrapped response element.
        /// </summary>
        public RegisterTCRResponse registerTCR(RegisterTCRRequest RegisterTCRRequest)
        {
            // The cast is needed because the class itself exposes only this overload taking the
            // bare request; the message-contract overload exists only on the interface.
            return ((FiscalizationServicePortType)this).registerTCR(new registerTCRRequest { RegisterTCRRequest = RegisterTCRRequest }).RegisterTCRResponse;
        }

        /// <summary>
        /// Cash deposit and invoice follow the same wrap, send and unwrap pattern as registerTCR.
        /// </summary>
        registerCashDepositResponse FiscalizationServicePortType.registerCashDeposit(registerCashDepositRequest request)
        {
            return base.Channel.registerCashDeposit(request);
        }

        public RegisterCashDepositResponse registerCashDeposit(RegisterCashDepositRequest RegisterCashDepositRequest)
        {
            return ((FiscalizationServicePortType)this).registerCashDeposit(new registerCashDepositRequest { RegisterCashDepositRequest = RegisterCashDepositRequest }).RegisterCashDepositResponse;
        }

        registerInvoiceResponse FiscalizationServicePortType.registerInvoice(registerInvoiceRequest request)
        {
            return base.Channel.registerInvoice(request);
        }

        public RegisterInvoiceResponse registerInvoice(RegisterInvoiceRequest RegisterInvoiceRequest)
        {
            return ((FiscalizationServicePortType)this).registerInvoice(new registerInvoiceRequest { RegisterInvoiceRequest = RegisterInvoiceRequest }).RegisterInvoiceResponse;
        }
    }

    // Requests. The root carries exactly two attributes, Id and Version: Sign swaps the root's
    // attributes by index, and the signature's Reference is "#Request".

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "https://efi.tax.gov.me/fs/schema")]
    [XmlRoot(Namespace = "https://efi.tax.gov.me/fs/schema", IsNullable = false)]
    public partial class RegisterTCRRequest
    {
        /// <summary>
        /// Elements follow declaration order: Header, then TCR, then Signature. A null Signature is
        /// left out entirely, so an unsigned request serialises without it.
        /// </summary>
        public RegisterTCRRequestHeaderType Header { get; set; }
        public TCRType TCR { get; set; }
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
        /// <summary>
        /// Every new request starts with Id "Request" and Version 1, so callers that never set
        /// them, like the example's builders, still send both attributes.
        /// </summary>
        [XmlAttribute]
        public string Id { get; set; } = "Request";
        [XmlAttribute]
        public int Version { get; set; } = 1;
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "https://efi.tax.gov.me/fs/schema")]
    [XmlRoot(Namespace = "https://efi.tax.gov.me/fs/schema", IsNullable = false)]
    public partial class RegisterCashDepositRequest
    {
        /// <summary>
        /// Same layout as the TCR request: Header, CashDeposit, then an optional Signature.
        /// </summary>
        public RegisterCashDepositRequestHeaderType Header { get; set; }
        public CashDepositType CashDeposit { get; set; }
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
        [XmlAttribute]
        public string Id { get; set; } = "Request";
        [XmlAttribute]
        public int Version { get; set; } = 1;
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "https://efi.tax.gov.me/fs/schema")]
    [XmlRoot(Namespace = "https://efi.tax.gov.me/fs/schema", IsNullable = false)]
    public partial class RegisterInvoiceRequest
    {
        /// <summary>
        /// Header, Invoice, then Signature; the example's invoice builder leaves Signature null.
        /// </summary>
        public RegisterInvoiceRequestHeaderType Header { get; set; }
        public InvoiceType Invoice { get; set; }
        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
        [XmlAttribute]
        public string Id { get; set; } = "Request";
        [XmlAttribute]
        public int Version { get; set; } = 1;
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class RegisterTCRRequestHeaderType
    {
        /// <summary>
        /// The example fills UUID with Guid.NewGuid().ToString(), a fresh 36-character hyphenated
        /// value per request.
        /// </summary>
        [XmlAttribute]
        public string UUID { get; set; }
        /// <summary>
        /// Written as a date-and-time attribute; the example truncates the value to whole seconds
        /// before assigning it.
        /// </summary>
        [XmlAttribute]
        public DateTime SendDateTime { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class RegisterCashDepositRequestHeaderType
    {
        [XmlAttribute]
        public string UUID { get; set; }
        [XmlAttribute]
        public DateTime SendDateTime { get; set; }
        /// <summary>
        /// Written only when SubseqDelivTypeSpecified is true. A fresh header leaves the flag
        /// false, so the attribute is absent rather than sent as NOINTERNET, which the default
        /// Item0 would otherwise produce.
        /// </summary>
        [XmlAttribute]
        public SubseqDelivTypeSType SubseqDelivType { get; set; }
        [XmlIgnore]
        public bool SubseqDelivTypeSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class RegisterInvoiceRequestHeaderType
    {
        /// <summary>
        /// Same shape as the cash deposit header: UUID and SendDateTime are always written, and
        /// SubseqDelivType only when flagged.
        /// </summary>
        [XmlAttribute]
        public string UUID { get; set; }
        [XmlAttribute]
        public DateTime SendDateTime { get; set; }
        [XmlAttribute]
        public SubseqDelivTypeSType SubseqDelivType { get; set; }
        [XmlIgnore]
        public bool SubseqDelivTypeSpecified { get; set; }
    }

    /// <summary>
    /// Members are named Item0 to Item4 in code while XmlEnum supplies the wire value, so picking a
    /// delivery type means mapping by the XmlEnum text; for example, Item3 goes out as
    /// TECHNICALERROR.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum SubseqDelivTypeSType
    {
        [XmlEnum("NOINTERNET")]
        Item0,
        [XmlEnum("BOUNDBOOK")]
        Item1,
        [XmlEnum("SERVICE")]
        Item2,
        [XmlEnum("TECHNICALERROR")]
        Item3,
        [XmlEnum("BUSINESSNEEDS")]
        Item4,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class TCRType
    {
        [XmlAttribute]
        public string IssuerTIN { get; set; }
        [XmlAttribute]
        public string BusinUnitCode { get; set; }
        [XmlAttribute]
        public string TCRIntID { get; set; }
        [XmlAttribute]
        public string SoftCode { get; set; }
        [XmlAttribute]
        public string MaintainerCode { get; set; }
        /// <summary>
        /// Type reaches the XML only when TypeSpecified is true; the example sets it, so it sends
        /// Type="REGULAR".
        /// </summary>
        [XmlAttribute]
        public TCRSType Type { get; set; }
        [XmlIgnore]
        public bool TypeSpecified { get; set; }
    }

    /// <summary>
    /// These enums have no XmlEnum, so their member names are the wire values themselves, and
    /// renaming one changes what is sent.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum TCRSType
    {
        REGULAR,
        VENDING,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class CashDepositType
    {
        /// <summary>
        /// DataType "date" writes only the calendar date, as yyyy-MM-dd, and drops the time of day.
        /// </summary>
        [XmlAttribute(DataType = "date")]
        public DateTime ChangeDate { get; set; }
        /// <summary>
        /// Operation has no Specified flag, so it is always written, as INITIAL when left at its
        /// default.
        /// </summary>
        [XmlAttribute]
        public CashDepositOperationSType Operation { get; set; }
        /// <summary>
        /// Decimals are written in the XmlSerializer's culture-independent form, with a point as
        /// the separator whatever the machine's locale.
        /// </summary>
        [XmlAttribute]
        public decimal CashAmt { get; set; }
        /// <summary>
        /// IssuerTIN and TCRCode are omitted while null; the example fills TCRCode from the
        /// RegisterENU reply.
        /// </summary>
        [XmlAttribute]
        public string IssuerTIN { get; set; }
        [XmlAttribute]
        public string TCRCode { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum CashDepositOperationSType
    {
        INITIAL,
        WITHDRAW,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class InvoiceType
    {
        /// <summary>
        /// Child elements are written in declaration order, and null objects and null arrays are
        /// omitted, so an ordinary invoice sends no CorrectiveInv, BadDebtInv or
        /// SupplyDateOrPeriod.
        /// </summary>
        public CorrectiveInvType CorrectiveInv { get; set; }
        public BadDebtInvType BadDebtInv { get; set; }
        public SupplyDateOrPeriodType SupplyDateOrPeriod { get; set; }
        /// <summary>
        /// Each array becomes a wrapper element named after the property, with one child per entry;
        /// the example's PayMethods wrapper holds two PayMethod elements.
        /// </summary>
        [XmlArrayItem("PayMethod", IsNullable = false)]
        public PayMethodType[] PayMethods { get; set; }
        public CurrencyType Currency { get; set; }
        public SellerType Seller { get; set; }
        public BuyerType Buyer { get; set; }
        [XmlArrayItem("IICRef", IsNullable = false)]
        public IICRefType[] IICRefs { get; set; }
        [XmlArrayItem("I", IsNullable = false)]
        public InvoiceItemType[] Items { get; set; }
        /// <summary>
        /// The example leaves Fees and Approvals null, so neither wrapper appears.
        /// </summary>
        [XmlArrayItem("SameTax", IsNullable = false)]
        public SameTaxType[] SameTaxes { get; set; }
        [XmlArrayItem("Fee", IsNullable = false)]
        public FeeType[] Fees { get; set; }
        [XmlArrayItem("Approval", IsNullable = false)]
        public ApprovalType[] Approvals { get; set; }
        /// <summary>
        /// InvType is written only when InvTypeSpecified is true. TypeOfInv has no flag and always
        /// goes out, as CASH by default.
        /// </summary>
        [XmlAttribute]
        public InvoiceTSType InvType { get; set; }
        [XmlIgnore]
        public bool InvTypeSpecified { get; set; }
        [XmlAttribute]
        public InvoiceSType TypeOfInv { get; set; }
        /// <summary>
        /// TypeOfSelfIss reaches the XML only when TypeOfSelfIssSpecified is set.
        /// </summary>
        [XmlAttribute]
        public SelfIssSType TypeOfSelfIss { get; set; }
        [XmlIgnore]
        public bool TypeOfSelfIssSpecified { get; set; }
        /// <summary>
        /// Booleans without a Specified flag are always written, so IsSimplifiedInv="false" appears
        /// unless it is set.
        /// </summary>
        [XmlAttribute]
        public bool IsSimplifiedInv { get; set; }
        /// <summary>
        /// Unlike the date-only fields, this keeps the time; the example truncates it to whole
        /// seconds first.
        /// </summary>
        [XmlAttribute]
        public DateTime IssueDateTime { get; set; }
        [XmlAttribute]
        public string InvNum { get; set; }
        /// <summary>
        /// Always written; the example uses 1 and 2, the same numbers that appear inside its
        /// InvNum.
        /// </summary>
        [XmlAttribute]
        public int InvOrdNum { get; set; }
        [XmlAttribute]
        public string TCRCode { get; set; }
        [XmlAttribute]
        public bool IsIssuerInVAT { get; set; }
        /// <summary>
        /// TotPriceWoVAT and TotPrice are always written, TotVATAmt only when TotVATAmtSpecified is
        /// true.
        /// </summary>
        [XmlAttribute]
        public decimal TotPriceWoVAT { get; set; }
        [XmlAttribute]
        public decimal TotVATAmt { get; set; }
        [XmlIgnore]
        public bool TotVATAmtSpecified { get; set; }
        [XmlAttribute]
        public decimal TotPrice { get; set; }
        [XmlAttribute]
        public string OperatorCode { get; set; }
        [XmlAttribute]
        public string BusinUnitCode { get; set; }
        [XmlAttribute]
        public string SoftCode { get; set; }
        /// <summary>
        /// IIC and IICSignature are omitted while null; the example leaves both unset.
        /// </summary>
        [XmlAttribute]
        public string IIC { get; set; }
        [XmlAttribute]
        public string IICSignature { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum InvoiceTSType
    {
        INVOICE,
        CORRECTIVE,
        SUMMARY,
        PERIODICAL,
        ADVANCE,
        CREDIT_NOTE,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum InvoiceSType
    {
        CASH,
        NONCASH,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum SelfIssSType
    {
        AGREEMENT,
        DOMESTIC,
        ABROAD,
        SELF,
        OTHER,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class CorrectiveInvType
    {
        /// <summary>
        /// Type has no flag, so a present CorrectiveInv always carries it, as CORRECTIVE by
        /// default.
        /// </summary>
        [XmlAttribute]
        public string IICRef { get; set; }
        [XmlAttribute]
        public DateTime IssueDateTime { get; set; }
        [XmlAttribute]
        public CorrectiveInvTypeSType Type { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum CorrectiveInvTypeSType
    {
        CORRECTIVE,
        ERROR_CORRECTIVE,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class BadDebtInvType
    {
        [XmlAttribute]
        public string IICRef { get; set; }
        [XmlAttribute]
        public DateTime IssueDateTime { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class SupplyDateOrPeriodType
    {
        /// <summary>
        /// Start and End are date-only, and both are always written once the element is present.
        /// </summary>
        [XmlAttribute(DataType = "date")]
        public DateTime Start { get; set; }
        [XmlAttribute(DataType = "date")]
        public DateTime End { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class PayMethodType
    {
        /// <summary>
        /// A payment with null Vouchers writes no Vouchers wrapper.
        /// </summary>
        [XmlArrayItem("Voucher", IsNullable = false)]
        public VoucherType[] Vouchers { get; set; }
        [XmlAttribute]
        public PaymentMethodTypeSType Type { get; set; }
        /// <summary>
        /// Amt is always written; the example's two amounts, 10 and 20, add up to TotPrice 30.
        /// </summary>
        [XmlAttribute]
        public decimal Amt { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum PaymentMethodTypeSType
    {
        BANKNOTE,
        CARD,
        BUSINESSCARD,
        SVOUCHER,
        COMPANY,
        ORDER,
        ADVANCE,
        ACCOUNT,
        FACTORING,
        OTHER,
        /// <summary>
        /// The schema value contains a hyphen, which a C# identifier cannot, so the member is
        /// OTHERCASH and XmlEnum restores OTHER-CASH on the wire.
        /// </summary>
        [XmlEnum("OTHER-CASH")]
        OTHERCASH,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class VoucherType
    {
        [XmlAttribute]
        public string Num { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class CurrencyType
    {
        /// <summary>
        /// Code has no flag and is always written, as EUR by default.
        /// </summary>
        [XmlAttribute]
        public CurrencyCodeSType Code { get; set; }
        /// <summary>
        /// ExRate is a double, not a decimal; IsBuying is written only when IsBuyingSpecified is
        /// true.
        /// </summary>
        [XmlAttribute]
        public double ExRate { get; set; }
        [XmlAttribute]
        public bool IsBuying { get; set; }
        [XmlIgnore]
        public bool IsBuyingSpecified { get; set; }
    }

    /// <summary>ISO 4217 codes; only a few of the schema's list.</summary>
    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum CurrencyCodeSType
    {
        EUR,
        USD,
        RSD,
        GBP,
        CHF,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class SellerType
    {
        [XmlAttribute]
        public IDTypeSType IDType { get; set; }
        /// <summary>
        /// Seller strings are omitted while null, so Address or Town can be left out.
        /// </summary>
        [XmlAttribute]
        public string IDNum { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Address { get; set; }
        [XmlAttribute]
        public string Town { get; set; }
        /// <summary>
        /// Country is dropped unless CountrySpecified is true; the example sets it, because
        /// otherwise MNE, the default, would not be sent either.
        /// </summary>
        [XmlAttribute]
        public CountryCodeSType Country { get; set; }
        [XmlIgnore]
        public bool CountrySpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class BuyerType
    {
        [XmlAttribute]
        public IDTypeSType IDType { get; set; }
        [XmlAttribute]
        public string IDNum { get; set; }
        /// <summary>
        /// The example buyer sets no Address or Town, so those attributes are absent for it.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Address { get; set; }
        [XmlAttribute]
        public string Town { get; set; }
        [XmlAttribute]
        public CountryCodeSType Country { get; set; }
        [XmlIgnore]
        public bool CountrySpecified { get; set; }
    }

    /// <summary>
    /// Seller and Buyer both use this for IDType, which has no flag and is always written, as TIN
    /// by default.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum IDTypeSType
    {
        TIN,
        ID,
        PASS,
        VAT,
        TAX,
        SOC,
    }

    /// <summary>ISO 3166 alpha-3 codes; only a few of the schema's list.</summary>
    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum CountryCodeSType
    {
        /// <summary>
        /// Only these members can be sent; a country outside this list cannot be expressed with
        /// this enum.
        /// </summary>
        MNE,
        SRB,
        HRV,
        BIH,
        ALB,
        DEU,
        ITA,
        USA,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class IICRefType
    {
        /// <summary>
        /// IssueDateTime and Amount are always written; IIC is omitted while null.
        /// </summary>
        [XmlAttribute]
        public string IIC { get; set; }
        [XmlAttribute]
        public DateTime IssueDateTime { get; set; }
        [XmlAttribute]
        public decimal Amount { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class InvoiceItemType
    {
        [XmlAttribute]
        public string N { get; set; }
        [XmlAttribute]
        public string U { get; set; }
        /// <summary>
        /// Q is the only double in an item; the example converts it to decimal for the price
        /// arithmetic.
        /// </summary>
        [XmlAttribute]
        public double Q { get; set; }
        [XmlAttribute]
        public decimal UPB { get; set; }
        [XmlAttribute]
        public decimal UPA { get; set; }
        /// <summary>
        /// R, VR, VA and EX each need their Specified flag. The example sets VR and VA but never R
        /// or EX, so its items carry no R or EX attribute.
        /// </summary>
        [XmlAttribute]
        public decimal R { get; set; }
        [XmlIgnore]
        public bool RSpecified { get; set; }
        /// <summary>
        /// PB, UPB, UPA and PA have no flag and are always written, even when zero.
        /// </summary>
        [XmlAttribute]
        public decimal PB { get; set; }
        [XmlAttribute]
        public decimal VR { get; set; }
        [XmlIgnore]
        public bool VRSpecified { get; set; }
        [XmlAttribute]
        public decimal VA { get; set; }
        [XmlIgnore]
        public bool VASpecified { get; set; }
        [XmlAttribute]
        public decimal PA { get; set; }
        [XmlAttribute]
        public ExemptFromVATSType EX { get; set; }
        [XmlIgnore]
        public bool EXSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum ExemptFromVATSType
    {
        /// <summary>
        /// Both items and SameTax groups use this enum.
        /// </summary>
        VAT_CL3,
        VAT_CL4,
        VAT_CL14,
        VAT_CL15,
        VAT_CL17,
        VAT_CL20,
        VAT_CL26,
        VAT_CL27,
        VAT_CL28,
        VAT_CL29,
        VAT_CL30,
        VAT_CL44,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class SameTaxType
    {
        /// <summary>
        /// NumOfItems is always written; the example's single group covers both items, so the count
        /// is 2.
        /// </summary>
        [XmlAttribute]
        public int NumOfItems { get; set; }
        [XmlAttribute]
        public decimal PriceBefVAT { get; set; }
        [XmlAttribute]
        public decimal VATRate { get; set; }
        [XmlIgnore]
        public bool VATRateSpecified { get; set; }
        /// <summary>
        /// VATRate and ExemptFromVAT each have their own flag, so a group can carry either, both or
        /// neither.
        /// </summary>
        [XmlAttribute]
        public ExemptFromVATSType ExemptFromVAT { get; set; }
        [XmlIgnore]
        public bool ExemptFromVATSpecified { get; set; }
        [XmlAttribute]
        public decimal VATAmt { get; set; }
        [XmlIgnore]
        public bool VATAmtSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class FeeType
    {
        /// <summary>
        /// Type and Amt are always written for each fee.
        /// </summary>
        [XmlAttribute]
        public FeeTypeSType Type { get; set; }
        [XmlAttribute]
        public decimal Amt { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public enum FeeTypeSType
    {
        PACK,
        COMMISSION,
        OTHER,
    }

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class ApprovalType
    {
        /// <summary>
        /// TotalAmt is always written; VATRate and VATAmt only with their flags.
        /// </summary>
        [XmlAttribute]
        public decimal VATRate { get; set; }
        [XmlIgnore]
        public bool VATRateSpecified { get; set; }
        [XmlAttribute]
        public decimal VATAmt { get; set; }
        [XmlIgnore]
        public bool VATAmtSpecified { get; set; }
        [XmlAttribute]
        public decimal TotalAmt { get; set; }
    }

    // Responses: Header first, then the code.

    [Serializable]
    [XmlType(Namespace = "https://efi.tax.gov.me/fs/schema")]
    public partial class ResponseHeaderType
    {
        [XmlAttribute]
        public string UUID { get; set; }
        [XmlAttribute]
        public string RequestUUID { get; set; }
        [XmlAttribute]
        public DateTime SendDateTime { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "https://efi.tax.gov.me/fs/schema")]
    [XmlRoot(Namespace = "https://efi.tax.gov.me/fs/schema", IsNullable = false)]
    public partial class RegisterTCRResponse
    {
        /// <summary>
        /// In responses the code is a child element after Header, not an attribute. Id and Version
        /// have no defaults here and take whatever the reply carries.
        /// </summary>
        public ResponseHeaderType Header { get; set; }
        public string TCRCode { get; set; }
        [XmlAttribute]
        public string Id { get; set; }
        [XmlAttribute]
        public int Version { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "https://efi.tax.gov.me/fs/schema")]
    [XmlRoot(Namespace = "https://efi.tax.gov.me/fs/schema", IsNullable = false)]
    public partial class RegisterCashDepositResponse
    {
        /// <summary>
        /// FCDC is read from a child element after Header.
        /// </summary>
        public ResponseHeaderType Header { get; set; }
        public string FCDC { get; set; }
        [XmlAttribute]
        public string Id { get; set; }
        [XmlAttribute]
        public int Version { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "https://efi.tax.gov.me/fs/schema")]
    [XmlRoot(Namespace = "https://efi.tax.gov.me/fs/schema", IsNullable = false)]
    public partial class RegisterInvoiceResponse
    {
        /// <summary>
        /// FIC arrives as a child element after Header, as TCRCode and FCDC do.
        /// </summary>
        public ResponseHeaderType Header { get; set; }
        public string FIC { get; set; }
        [XmlAttribute]
        public string Id { get; set; }
        [XmlAttribute]
        public int Version { get; set; }
    }

    // XML signature (http://www.w3.org/2000/09/xmldsig#), as SignedXml produces it.

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [XmlRoot("Signature", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    public partial class SignatureType
    {
        /// <summary>
        /// Elements follow the order SignedInfo, SignatureValue, KeyInfo, Object. Because of
        /// XmlElement, the Object array is written as repeated Object elements with no wrapper.
        /// </summary>
        public SignedInfoType SignedInfo { get; set; }
        public SignatureValueType SignatureValue { get; set; }
        public KeyInfoType KeyInfo { get; set; }
        [XmlElement("Object")]
        public ObjectType[] Object { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public partial class SignedInfoType
    {
        public CanonicalizationMethodType CanonicalizationMethod { get; set; }
        public SignatureMethodType SignatureMethod { get; set; }
        /// <summary>
        /// Reference entries are repeated Reference elements with no wrapper around them.
        /// </summary>
        [XmlElement("Reference")]
        public ReferenceType[] Reference { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public partial class CanonicalizationMethodType
    {
        /// <summary>
        /// XmlText together with XmlAnyElement gathers text and any child elements into one XmlNode
        /// array, so method parameters pass through unparsed.
        /// </summary>
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any { get; set; }
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public partial class SignatureMethodType
    {
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any { get; set; }
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public partial class ReferenceType
    {
        /// <summary>
        /// Transforms uses a Transforms wrapper with Transform children, and the DigestValue bytes
        /// go out as base64 text.
        /// </summary>
        [XmlArrayItem("Transform", IsNullable = false)]
        public TransformType[] Transforms { get; set; }
        public DigestMethodType DigestMethod { get; set; }
        [XmlElement(DataType = "base64Binary")]
        public byte[] DigestValue { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
        /// <summary>
        /// URI holds the fragment that points at the signed element.
        /// </summary>
        [XmlAttribute(DataType = "anyURI")]
        public string URI { get; set; }
        [XmlAttribute(DataType = "anyURI")]
        public string Type { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public partial class TransformType
    {
        /// <summary>
        /// XPath children deserialise as strings, any other child element lands in Items as an
        /// XmlElement, and loose text goes to Text.
        /// </summary>
        [XmlAnyElement]
        [XmlElement("XPath", typeof(string))]
        public object[] Items { get; set; }
        [XmlText]
        public string[] Text { get; set; }
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public partial class DigestMethodType
    {
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any { get; set; }
        [XmlAttribute(DataType = "anyURI")]
        public string Algorithm { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public partial class SignatureValueType
    {
        /// <summary>
        /// The signature bytes are the element's base64 text content, not a child element.
        /// </summary>
        [XmlText(DataType = "base64Binary")]
        public byte[] Value { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public partial class KeyInfoType
    {
        /// <summary>
        /// Items and ItemsElementName are parallel arrays: entry i of ItemsElementName tells the
        /// serializer which element Items[i] is, so both must have the same length and order. For
        /// example, Items = { x509Data } pairs with ItemsElementName = { ItemsChoiceType2.X509Data
        /// }.
        /// </summary>
        [XmlAnyElement]
        [XmlElement("KeyName", typeof(string))]
        [XmlElement("X509Data", typeof(X509DataType))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }
        /// <summary>
        /// XmlIgnore keeps the choice array itself out of the XML; it only steers how Items is
        /// written and records what was read.
        /// </summary>
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType2[] ItemsElementName { get; set; }
        [XmlText]
        public string[] Text { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    /// <summary>
    /// IncludeInSchema false keeps this helper enum out of generated schemas; it only labels
    /// KeyInfo items.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#", IncludeInSchema = false)]
    public enum ItemsChoiceType2
    {
        /// <summary>
        /// "##any:" marks entries that go to or come from XmlAnyElement, meaning any element other
        /// than KeyName and X509Data.
        /// </summary>
        [XmlEnum("##any:")]
        Item,
        KeyName,
        X509Data,
    }

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public partial class X509DataType
    {
        /// <summary>
        /// X509Certificate entries are byte arrays written as base64, and X509SubjectName entries
        /// are plain strings. As with KeyInfo, ItemsElementName must name each entry in order, here
        /// using ItemsChoiceType.
        /// </summary>
        [XmlAnyElement]
        [XmlElement("X509Certificate", typeof(byte[]), DataType = "base64Binary")]
        [XmlElement("X509SubjectName", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName { get; set; }
    }

    /// <summary>
    /// Plays the same role for X509Data items that ItemsChoiceType2 plays for KeyInfo.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#", IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        [XmlEnum("##any:")]
        Item,
        X509Certificate,
        X509SubjectName,
    }

    [Serializable]
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public partial class ObjectType
    {
        /// <summary>
        /// Object content is kept as raw nodes, text and elements alike.
        /// </summary>
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
        /// <summary>
        /// MimeType and Encoding are omitted while null.
        /// </summary>
        [XmlAttribute]
        public string MimeType { get; set; }
        [XmlAttribute(DataType = "anyURI")]
        public string Encoding { get; set; }
    }
}
