/*
 * Holds base addresses for the backend: a site root plus versioned and per-area API roots, all on
 * one host.
 */
namespace GARVIRIO.Services
{
    public static class Constants
    {
        private const string debug = "http://203.0.113.8:82";
        private const string debug_phone = "http://127.0.0.1:5000";
        private const string debug_emulator = "http://203.0.113.116:8080";

        private const string release = "https://www.lender.example";
        public const string URL = "https://www.lender.example";

        /// <summary>
        /// The versioned API roots differ only in their trailing version segment.
        /// </summary>
        public const string URL_V1 = "https://www.lender.example/api/v1";

        public const string URL_V1_1 = "https://www.lender.example/api/v1.1";

        public const string URL_V2 = "https://www.lender.example/api/v2";
        
        
        /// <summary>
        /// Per-area roots for authentication users, loan management, accounting transactions and
        /// scheduled accounting items.
        /// </summary>
        public const string URL_V1_Auth = "https://www.lender.example/api/authentication/v1/users";
        public const string URL_V1_LM = "https://www.lender.example/api/loan-management/v1";
        public const string URL_V1_TM = "https://www.lender.example/api/accounting/v1/transactions";
        public const string URL_V1_Sch = "https://www.lender.example/api/accounting/v1/scheduled";
    }
}
