// Part of the stand-in for the Horizon server (stubs/HorizonServer): the shape of seed.json, the data
// the server replacement starts from. Categories and lists use the app's own contracts.
using System;
using System.Collections.Generic;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;

namespace HorizonServer
{
    public class ServerSeed
    {
        public List<ServerUser> Users { get; set; }
        public List<ServerInspection> Inspections { get; set; }
        public List<JSONInspectionData> InspectionData { get; set; }
        /// <summary>
        /// The standard categories every user gets; each user adds their company categories.
        /// </summary>
        public List<JSONCategory> Categories { get; set; }
        public List<JSONTaskTimeLocCostListItem> TaskTimeLocCostListItems { get; set; }
        public List<ServerTemplate> Templates { get; set; }
        public List<ServerInvoice> Invoices { get; set; }
    }

    public class ServerUser
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public Guid UserID { get; set; }
        public bool HideStdCats { get; set; }
        public int DefaultCategory { get; set; }
        public bool UseAutoCaptioning { get; set; }
        public List<JSONCategory> CompanyCategories { get; set; }
    }

    /// <summary>
    /// An inspection row and the user it is assigned to.
    /// </summary>
    public class ServerInspection
    {
        public Guid UserID { get; set; }
        public int InspectionID { get; set; }
        public string ReportNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public DateTime StartTime { get; set; }
    }

    /// <summary>
    /// A user's template: the items it adds to an inspection (their client and server ids are
    /// made when it is applied).
    /// </summary>
    public class ServerTemplate
    {
        public int TemplateID { get; set; }
        public string TemplateName { get; set; }
        public Guid UserID { get; set; }
        public List<JSONNodeWithData> NodesWithData { get; set; }
        public List<JSONCustomNoteWithData> CustomNotesWithData { get; set; }
    }

    public class ServerInvoice
    {
        public int InspectionID { get; set; }
        public InvoiceInfo Info { get; set; }
    }
}
