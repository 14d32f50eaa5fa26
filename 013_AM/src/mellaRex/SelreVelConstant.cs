/*
 * Numeric codes that tag each message type exchanged with the blackbox services, mostly as request
 * and response pairs on consecutive values, plus a two-value operation enum. The fields are const,
 * so their values are copied into the code that uses them when it compiles, and a change needs
 * that code rebuilt.
 */
namespace mellaRex
{
    /// <summary>
    /// No access modifier is given, so the class is visible only inside this assembly. The
    /// constants are not listed in numeric order, so check the whole class for a value before
    /// adding a new code.
    /// </summary>
    class INumTypeOfBlackboxMessage
    {
        public const int SymbolInfoServiceLookupSymbolRequest = 0;
        public const int SymbolInfoServiceLookupSymbolResponse = 1;
        public const int SymbolInfoServiceLookupFieldRequest = 2;
        public const int SymbolInfoServiceLookupFieldResponse = 3;
        public const int StatFile = 4;
        public const int SymbolInfoServiceLookupSymbolMappingRequest = 5;
        public const int SymbolInfoServiceLookupSymbolMappingResponse = 6;
        public const int TA_Request = 7;
        public const int TA_Response = 8;
        public const int MarketScreenRequest = 9;
        public const int MarketScreenResponse = 10;
        public const int AAA_AuthorizationRequest = 11;
        public const int AAA_AuthorizationResponse = 12;
        public const int TAConnectionResponse = 13;
        public const int AAA_AuthenticationRequest = 14;
        public const int AAA_AuthenticationResponse = 15;

        public const int AAA_AdminRequest = 16;
        public const int AAA_AdminResponse = 17;
        public const int TSNS_Request = 18;
        public const int TSNS_Resposne = 19;
        public const int PriceAlert_Request = 20;
        public const int PriceAlert_Response = 21;
        public const int USS_Request = 22;
        public const int USS_Response = 23;
        public const int Notification_Request = 24;
        public const int Notification_Response = 25;

        public const int WSA_Request = 26;
        public const int WSA_Response = 27;

        public const int PSIMS_Request = 28;
        public const int PSIMS_Response = 29;
        public const int AspenChartRequest = 31;
        public const int AspenChartResponse = 32;

        public const int TSNSConnectionResponse = 33;

        public const int TSNSDesktopNotice = 34;
        public const int TSNSDesktopRequest = 35;
        public const int TSNSDesktopResponse = 36;

        public const int VAPSConnectionResponse = 40;  //Value-Added-Plus-Service
        public const int VAPSRequest = 41;
        public const int VAPSResponse = 42;

        public const int TimeSeriesServiceRequest = 43;
        public const int TimeSeriesServiceResponse = 44;

        public const int FFLibraryServiceRequest = 45;
        public const int FFLibraryServiceResponse = 46;

        public const int FFBlackboxNotice = 47;

        /// <summary>
        /// These two codes lie well outside the run of small values used by the other services.
        /// </summary>
        public const int BLSDWWebServiceRequest = 200;
        public const int BLSDWWebServiceResponse = 201;

        public const int AIChatRequest = 50;
        public const int AIChatResponse = 51;

        public const int ServiceProxyRequest = 50;
        public const int ServiceProxyResponse = 51;

    }

    class INumBlackboxOperation
    {
        /// <summary>
        /// IsLast is 0 and IsCompress is 1. Because the values are explicit, casts to and from int
        /// stay the same if the members are reordered.
        /// </summary>
        public enum Operation
        {
            IsLast = 0,
            IsCompress =1
        }
    }
}
