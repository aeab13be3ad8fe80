/*
 * Holds one invoice record plus the outcome of the HTTP exchange that produced it, as plain
 * settable properties with no validation. ErrorMessage and httpStatusCode are the status fields,
 * and IsOK reduces them to one success flag. Nested Item, PaymentMethod, SameTaxis and Seller
 * types hold the line items, payments, per-rate tax groups and seller details. Properties typed
 * object accept any value, so callers must check their runtime type before use.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Galromex.Integration.Fiscal
{
    public class CGPUData
    {
        private bool isok;
        public bool IsOK
        {
            // Computed on every read rather than stored: true only when ErrorMessage is null or
            // empty and httpStatusCode is OK (200). For example, status 200 with message "timeout"
            // gives false, and so does status 404 with no message.
            get { return (string.IsNullOrEmpty(ErrorMessage) && httpStatusCode == HttpStatusCode.OK); }
            private set { isok = value; }
        }
        /// <summary>
        /// Any non-empty text here makes IsOK false, whatever the status code.
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// An enum property defaults to 0, which is not HttpStatusCode.OK, so a new instance
        /// reports IsOK false until this is set to OK.
        /// </summary>
        public HttpStatusCode httpStatusCode { get; set; }

        public object createdBy { get; set; }
        public object creationDate { get; set; }
        public object lastUpdatedBy { get; set; }
        public object lastUpdateDate { get; set; }
        public object active { get; set; }
        public object id { get; set; }
        public string iic { get; set; }
        /// <summary>
        /// Amounts are held as double, so sums of items or payments may differ from these totals by
        /// small rounding errors.
        /// </summary>
        public double totalPrice { get; set; }
        public int invoiceOrderNumber { get; set; }
        public string businessUnit { get; set; }
        public string cashRegister { get; set; }
        public string issuerTaxNumber { get; set; }
        public DateTime dateTimeCreated { get; set; }
        public string invoiceRequest { get; set; }
        public int invoiceVersion { get; set; }
        public string fic { get; set; }
        public object iicReference { get; set; }
        public object iicRefIssuingDate { get; set; }
        public object supplyDateOrPeriod { get; set; }
        public object correctiveInvoiceType { get; set; }
        public object baddeptInv { get; set; }
        /// <summary>
        /// Collection properties such as this one start as null, not empty, unless something
        /// assigns them, so code that iterates them must check for null first.
        /// </summary>
        public List<PaymentMethod> paymentMethod { get; set; }  // paymentMethod - lista!
        public object currency { get; set; }
        public Seller seller { get; set; }
        public object buyer { get; set; }
        public List<Item> items { get; set; }  // items - lista!
        /// <summary>
        /// Each entry groups the items that share one VAT rate, holding the count and summed
        /// amounts for that rate.
        /// </summary>
        public List<SameTaxis> sameTaxes { get; set; }  // sameTaxes - lista!
        public object fees { get; set; }
        public object approvals { get; set; }
        public object iicRefs { get; set; }
        public string invoiceType { get; set; }
        public string typeOfInvoice { get; set; }
        public object isSimplifiedInvoice { get; set; }
        public object typeOfSelfIss { get; set; }
        public string invoiceNumber { get; set; }
        public string tcrCode { get; set; }
        public object taxFreeAmt { get; set; }
        public object markUpAmt { get; set; }
        public object goodsExAmt { get; set; }
        /// <summary>
        /// Nothing here enforces that totalPriceWithoutVAT plus totalVATAmount equals totalPrice;
        /// the three values are stored as given.
        /// </summary>
        public double totalPriceWithoutVAT { get; set; }
        public double totalVATAmount { get; set; }
        public object totalPriceToPay { get; set; }
        public string operatorCode { get; set; }
        public string softwareCode { get; set; }
        public string iicSignature { get; set; }
        public bool isReverseCharge { get; set; }
        public object payDeadline { get; set; }
        public object paragonBlockNum { get; set; }
        public object taxPeriod { get; set; }
        public object bankAccNum { get; set; }
        public object note { get; set; }
        /// <summary>
        /// Entries are typed object, so their shape depends entirely on what is assigned.
        /// </summary>
        public List<object> listOfCorrectedInvoiceIIC { get; set; } // listOfCorrectedInvoiceIIC - lista!
        public object originalInvoice { get; set; }
        public object badDebtInvoice { get; set; }
        public bool issuerInVat { get; set; }
        public bool badDebt { get; set; }

        // klasa "Stavka"
        public class Item
        {
            public object id { get; set; }
            public string name { get; set; }
            public string code { get; set; }
            public string unit { get; set; }
            /// <summary>
            /// Quantity is a double, so fractional amounts such as 1.5 units can be stored.
            /// </summary>
            public double quantity { get; set; }
            public double unitPriceBeforeVat { get; set; }
            public double unitPriceAfterVat { get; set; }
            public object rebate { get; set; }
            public bool rebateReducing { get; set; }
            public double priceBeforeVat { get; set; }
            /// <summary>
            /// vatRate is stored exactly as provided; this class does not fix whether it is a
            /// percentage or a fraction.
            /// </summary>
            public double vatRate { get; set; }
            public double vatAmount { get; set; }
            public double priceAfterVat { get; set; }
            public object exemptFromVat { get; set; }
            public object voucherSold { get; set; }
            public object vd { get; set; }
            public object vsn { get; set; }
            public bool investment { get; set; }
        }

        // klasa "paymentMethod"
        public class PaymentMethod
        {
            public Object id { get; set; }
            /// <summary>
            /// Also null until assigned.
            /// </summary>
            public List<object> vouchers { get; set; }  // vouchers - ovo je lista!
            public string type { get; set; }
            /// <summary>
            /// amount is a double, so the same rounding caveat as the invoice totals applies.
            /// </summary>
            public double amount { get; set; }
            public Object compCard { get; set; }
            public Object advIIC { get; set; }
            public Object bankAcc { get; set; }
            public string typeCode { get; set; }
        }

        // klasa "sameTaxis"
        public class SameTaxis  // sameTaxes - lista!
        {
            public Object id { get; set; }
            /// <summary>
            /// numberOfItems is a plain count and is not checked against the items list.
            /// </summary>
            public int numberOfItems { get; set; }
            public double priceBeforeVat { get; set; }
            public double vatRate { get; set; }
            public Object exemptFromVat { get; set; }
            public double vatAmount { get; set; }
        }

        // klasa "seller"
        public class Seller
        {
            /// <summary>
            /// idType tells how idNum is to be read; this class does not check that the two agree.
            /// </summary>
            public string idType { get; set; }
            public string idNum { get; set; }
            public string name { get; set; }
            public Object address { get; set; }
            public Object town { get; set; }
            public Object country { get; set; }
        }
    }
}
