/*
 * Defines the fields shared by every request sent to the service: credentials, dealer and terminal
 * identity, location, tracing data and client details. Each request model inherits these fields.
 * OperationSource and OriginatorInstitutionCode start at 20 and 2000 unless a caller overrides
 * them. TotalStockPage leaves both at these defaults.
 */
using System;

namespace SelteFen.Models
{
    public class BaseRequestModel
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string DealerCode { get; set; }

        public string TerminalCode { get; set; }

        public string TerminalSerialNumber { get; set; }

        public string LanguageCode { get; set; }

        public string DistributorCode { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string ReserveInfo { get; set; }

        public int TraceNo { get; set; }

        public Guid TrackId { get; set; }

        public string TransactionDateTime { get; set; }

        public int OperationSource { get; set; } = 20;

        public int OriginatorInstitutionCode { get; set; } = 2000;

        public TerminalOsType TerminalOsType { get; set; }

        public string ApplicationVersion { get; set; }
    }
}
