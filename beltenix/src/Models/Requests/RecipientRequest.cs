using System;

namespace beltenix.Models.Requests
{
    /// <summary>
    /// The body sent to create or change a recipient; what is left null is not sent.
    /// </summary>
    public class RecipientRequest
    {
        public string SxName { get; set; }

        public string SxPhone { get; set; }

        public string SxAccountId { get; set; }

        public string SxHouse { get; set; }

        public string SxFlat { get; set; }

        public bool SxDoor { get; set; }

        public Guid SxTypeId { get; set; }

        public Guid? SxMeestCityId { get; set; }

        public Guid? SxMeestStreetId { get; set; }

        public Guid? SxMeestBranchId { get; set; }
    }
}
