// Part of the stand-in for the Horizon server (stubs/HorizonServer): its data, loaded from seed.json
// and kept in memory, and the rules of each call (login, inspections, categories, sync, templates,
// invoices with a billing stand-in, title page photos, HTML logs). One lock guards everything.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using ServiceStack.Text;

namespace HorizonServer
{
    public class ServerStore
    {
        private readonly object _lock = new object();
        private readonly string _seedJson;
        private ServerSeed _seed;
        private Dictionary<int, JSONInspectionData> _data;
        private Dictionary<int, byte[]> _titlePagePhotos;
        private Dictionary<int, string> _htmlLogs;
        private bool _approvePayments;

        public ServerStore(string seedJson)
        {
            _seedJson = seedJson;
            Reset();
        }

        /// <summary>
        /// Back to the seed: uploads, applied templates, payments, photos and logs are dropped and
        /// payments are declined again.
        /// </summary>
        public void Reset()
        {
            lock (_lock)
            {
                _seed = JsonSerializer.DeserializeFromString<ServerSeed>(_seedJson);
                _data = _seed.Inspections.ToDictionary(i => i.InspectionID, i => new JSONInspectionData()
                {
                    InspectionID = i.InspectionID,
                    NodesWithData = new List<JSONNodeWithData>(),
                    CustomNotesWithData = new List<JSONCustomNoteWithData>()
                });
                foreach (var seeded in _seed.InspectionData ?? new List<JSONInspectionData>())
                {
                    ApplyNodes(_data[seeded.InspectionID], seeded.NodesWithData);
                    ApplyCustomNotes(_data[seeded.InspectionID], seeded.CustomNotesWithData);
                }
                _titlePagePhotos = new Dictionary<int, byte[]>();
                _htmlLogs = new Dictionary<int, string>();
                _approvePayments = false;
            }
        }

        /// <summary>
        /// The billing stand-in declines every payment until a test's own call turns approval on.
        /// </summary>
        public void SetPaymentApproval(bool approve)
        {
            lock (_lock)
            {
                _approvePayments = approve;
            }
        }

        public ServerUser FindUser(Guid userID)
        {
            return _seed.Users.FirstOrDefault(u => u.UserID == userID);
        }

        public ServerInspection FindInspection(int inspectionID)
        {
            return _seed.Inspections.FirstOrDefault(i => i.InspectionID == inspectionID);
        }

        public HorizonLoginResult Login(string username, string password)
        {
            var user = _seed.Users.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase) && u.Password == password);
            return new HorizonLoginResult() { Success = user != null, UserID = user == null ? default(Guid) : user.UserID };
        }

        public List<InspectionForList> GetInspections(Guid userID)
        {
            return _seed.Inspections.Where(i => i.UserID == userID).Select(i => new InspectionForList()
            {
                InspectionID = i.InspectionID,
                ReportNumber = i.ReportNumber,
                Address = i.Address,
                City = i.City,
                StartTime = i.StartTime
            }).ToList();
        }

        /// <summary>
        /// The standard categories followed by the user's company categories.
        /// </summary>
        public JSONCategoryPackage GetCategories(ServerUser user)
        {
            return new JSONCategoryPackage()
            {
                Categories = _seed.Categories.Concat(user.CompanyCategories ?? new List<JSONCategory>()).ToList(),
                TaskTimeLocCostListItems = _seed.TaskTimeLocCostListItems
            };
        }

        public JSONUserAttributes GetUserAttributes(ServerUser user)
        {
            return new JSONUserAttributes() { HideStdCats = user.HideStdCats, DefaultCategory = user.DefaultCategory, UseAutoCaptioning = user.UseAutoCaptioning };
        }

        /// <summary>
        /// Applies the uploaded items of the user's inspections by their client ids (those pending
        /// delete are removed). Quick answers the uploaded items marked synced; Full answers all of
        /// the user's inspection data. Null for an unknown user.
        /// </summary>
        public JSONSyncPackage Sync(JSONSyncPackage upload, SyncMode mode)
        {
            lock (_lock)
            {
                if (FindUser(upload.UserID) == null)
                {
                    return null;
                }
                var owned = _seed.Inspections.Where(i => i.UserID == upload.UserID).Select(i => i.InspectionID).ToList();
                var answer = new JSONSyncPackage()
                {
                    UserID = upload.UserID,
                    ClientOS = upload.ClientOS,
                    HorizonClientVersion = upload.HorizonClientVersion,
                    DeviceModel = upload.DeviceModel,
                    DeviceManufacturer = upload.DeviceManufacturer,
                    DeviceConsolidatedInfo = upload.DeviceConsolidatedInfo,
                    InspectionData = new List<JSONInspectionData>()
                };
                foreach (var uploaded in (upload.InspectionData ?? new List<JSONInspectionData>()).Where(d => owned.Contains(d.InspectionID)))
                {
                    var stored = _data[uploaded.InspectionID];
                    answer.InspectionData.Add(new JSONInspectionData()
                    {
                        InspectionID = uploaded.InspectionID,
                        NodesWithData = ApplyNodes(stored, uploaded.NodesWithData),
                        CustomNotesWithData = ApplyCustomNotes(stored, uploaded.CustomNotesWithData)
                    });
                }
                if (mode == SyncMode.Full)
                {
                    answer.InspectionData = owned.Select(id => _data[id].Clone()).ToList();
                }
                return answer;
            }
        }

        private static List<JSONNodeWithData> ApplyNodes(JSONInspectionData stored, List<JSONNodeWithData> uploaded)
        {
            var answered = new List<JSONNodeWithData>();
            foreach (var item in uploaded ?? new List<JSONNodeWithData>())
            {
                var index = stored.NodesWithData.FindIndex(n => n.ClientSideNodeWithDataID == item.ClientSideNodeWithDataID);
                var copy = item.Clone();
                copy.FK_InspectionID = stored.InspectionID;
                copy.IsSynced = true;
                if (item.PendingDelete)
                {
                    if (index >= 0)
                    {
                        stored.NodesWithData.RemoveAt(index);
                    }
                    copy.DeleteConfirmed = true;
                }
                else
                {
                    copy.PK_NodeWithDataID = (index >= 0 ? stored.NodesWithData[index].PK_NodeWithDataID : copy.PK_NodeWithDataID) ?? Guid.NewGuid();
                    copy.Photos = CleanPhotos(copy.Photos);
                    if (index >= 0)
                    {
                        stored.NodesWithData[index] = copy;
                    }
                    else
                    {
                        stored.NodesWithData.Add(copy);
                    }
                }
                answered.Add(copy.Clone());
            }
            return answered;
        }

        private static List<JSONCustomNoteWithData> ApplyCustomNotes(JSONInspectionData stored, List<JSONCustomNoteWithData> uploaded)
        {
            var answered = new List<JSONCustomNoteWithData>();
            foreach (var item in uploaded ?? new List<JSONCustomNoteWithData>())
            {
                var index = stored.CustomNotesWithData.FindIndex(n => n.ClientSideCustomNotesWithDataID == item.ClientSideCustomNotesWithDataID);
                var copy = item.Clone();
                copy.FK_InspectionID = stored.InspectionID;
                copy.IsSynced = true;
                if (item.PendingDelete)
                {
                    if (index >= 0)
                    {
                        stored.CustomNotesWithData.RemoveAt(index);
                    }
                    copy.DeleteConfirmed = true;
                }
                else
                {
                    copy.PK_CustomNotesWithDataID = (index >= 0 ? stored.CustomNotesWithData[index].PK_CustomNotesWithDataID : copy.PK_CustomNotesWithDataID) ?? Guid.NewGuid();
                    copy.Photos = CleanPhotos(copy.Photos);
                    if (index >= 0)
                    {
                        stored.CustomNotesWithData[index] = copy;
                    }
                    else
                    {
                        stored.CustomNotesWithData.Add(copy);
                    }
                }
                answered.Add(copy.Clone());
            }
            return answered;
        }

        private static List<JSONPhoto> CleanPhotos(List<JSONPhoto> photos)
        {
            photos = photos ?? new List<JSONPhoto>();
            foreach (var photo in photos)
            {
                photo.IsDirty = false;
            }
            return photos;
        }

        public JSONTemplatePackage GetTemplates(Guid userID)
        {
            return new JSONTemplatePackage()
            {
                Templates = _seed.Templates.Where(t => t.UserID == userID).Select(t => new JSONTemplate() { TemplateID = t.TemplateID, TemplateName = t.TemplateName }).ToList()
            };
        }

        /// <summary>
        /// Adds the template's items to the inspection, marked synced, skipping those the
        /// inspection already holds (same drop-down item, or same custom note on the same node).
        /// Answers how many were added; null when the template or the inspection is not the
        /// user's.
        /// </summary>
        public int? ApplyTemplate(Guid userID, int inspectionID, int templateID)
        {
            lock (_lock)
            {
                var template = _seed.Templates.FirstOrDefault(t => t.TemplateID == templateID && t.UserID == userID);
                var inspection = FindInspection(inspectionID);
                if (template == null || inspection == null || inspection.UserID != userID)
                {
                    return null;
                }
                var data = _data[inspectionID];
                int added = 0;
                foreach (var item in template.NodesWithData ?? new List<JSONNodeWithData>())
                {
                    if (!data.NodesWithData.Any(n => !n.PendingDelete && n.FK_NodeDropDownItemID == item.FK_NodeDropDownItemID))
                    {
                        var copy = item.Clone();
                        copy.ClientSideNodeWithDataID = Guid.NewGuid();
                        copy.PK_NodeWithDataID = Guid.NewGuid();
                        copy.FK_InspectionID = inspectionID;
                        copy.IsSynced = true;
                        copy.Photos = new List<JSONPhoto>();
                        data.NodesWithData.Add(copy);
                        added++;
                    }
                }
                foreach (var item in template.CustomNotesWithData ?? new List<JSONCustomNoteWithData>())
                {
                    if (!data.CustomNotesWithData.Any(c => !c.PendingDelete && c.FK_CustomNoteID == item.FK_CustomNoteID && c.FK_CategoryID == item.FK_CategoryID
                        && c.FK_ClassificationID == item.FK_ClassificationID && c.FK_NodeID == item.FK_NodeID))
                    {
                        var copy = item.Clone();
                        copy.ClientSideCustomNotesWithDataID = Guid.NewGuid();
                        copy.PK_CustomNotesWithDataID = Guid.NewGuid();
                        copy.FK_InspectionID = inspectionID;
                        copy.IsSynced = true;
                        copy.Photos = new List<JSONPhoto>();
                        data.CustomNotesWithData.Add(copy);
                        added++;
                    }
                }
                return added;
            }
        }

        /// <summary>
        /// True when the basic auth header names the inspection's inspector, with their user ID as
        /// the password.
        /// </summary>
        public bool IsInspector(string authorizationHeader, ServerInspection inspection)
        {
            if (inspection == null || authorizationHeader == null || !authorizationHeader.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorizationHeader.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return false;
            }
            var separator = credentials.IndexOf(':');
            var user = FindUser(inspection.UserID);
            Guid password;
            return separator > 0 && string.Equals(credentials.Substring(0, separator), user.Username, StringComparison.OrdinalIgnoreCase)
                && Guid.TryParse(credentials.Substring(separator + 1), out password) && password == user.UserID;
        }

        public InvoiceInfo GetInvoiceInfo(int inspectionID)
        {
            lock (_lock)
            {
                var invoice = _seed.Invoices.FirstOrDefault(i => i.InspectionID == inspectionID);
                if (invoice == null)
                {
                    return null;
                }
                return new InvoiceInfo()
                {
                    PaidInFull = invoice.Info.PaidInFull,
                    InvoiceSubtotal = invoice.Info.InvoiceSubtotal,
                    InvoiceTotal = invoice.Info.InvoiceTotal,
                    OnlinePaymentEnabled = invoice.Info.OnlinePaymentEnabled
                };
            }
        }

        /// <summary>
        /// Charges the invoice total through the billing stand-in; an approved payment marks the
        /// invoice paid in full. Answers the text the app shows; null when there is no invoice.
        /// </summary>
        public string PayInvoice(int inspectionID, string cc)
        {
            lock (_lock)
            {
                var invoice = _seed.Invoices.FirstOrDefault(i => i.InspectionID == inspectionID);
                if (invoice == null)
                {
                    return null;
                }
                if (invoice.Info.PaidInFull)
                {
                    return "The invoice is already paid in full.";
                }
                if (!invoice.Info.OnlinePaymentEnabled || invoice.Info.InvoiceTotal <= 0)
                {
                    return "This invoice cannot be paid online.";
                }
                if (!_approvePayments)
                {
                    return "Payment declined by the card processor.";
                }
                invoice.Info.PaidInFull = true;
                cc = cc ?? string.Empty;
                return string.Format(CultureInfo.InvariantCulture, "Payment approved: {0:0.00} charged to the card ending in {1}.",
                    invoice.Info.InvoiceTotal, cc.Length > 4 ? cc.Substring(cc.Length - 4) : cc);
            }
        }

        public void SetTitlePagePhoto(int inspectionID, byte[] photo)
        {
            lock (_lock)
            {
                _titlePagePhotos[inspectionID] = photo;
            }
        }

        public byte[] GetTitlePagePhoto(int inspectionID)
        {
            lock (_lock)
            {
                byte[] photo;
                return _titlePagePhotos.TryGetValue(inspectionID, out photo) ? photo : null;
            }
        }

        public void SetHtmlLog(int inspectionID, string html)
        {
            lock (_lock)
            {
                _htmlLogs[inspectionID] = html;
            }
        }

        public string GetHtmlLog(int inspectionID)
        {
            lock (_lock)
            {
                string html;
                return _htmlLogs.TryGetValue(inspectionID, out html) ? html : null;
            }
        }
    }
}
