/*
 * Defines the protobuf-net contracts for a sync payload: a package carries user and device details
 * plus a list of inspection records, each holding custom-note entries and node entries, either of
 * which may carry photos. A second package carries photos grouped under int keys rather than
 * inside a note or node. Each Clone starts from MemberwiseClone and then replaces its list or
 * byte-array fields with fresh copies, calling down the chain from inspection to entry to photo.
 */
using System.Collections.Generic;
using ProtoBuf;
using System;
using System.Linq;

namespace ModelsMobileCoreProtobuf
{
	[Serializable]
	[ProtoContract]
	public class JSONSyncPackage
	{
		/// <summary>
		/// The ProtoMember number is the field's tag on the wire, so renumbering a member makes
		/// previously written data land in a different member or be skipped.
		/// </summary>
		[ProtoMember(1)]
		public Guid UserID { get; set; }

		[ProtoMember(2)]
		public string ClientOS { get; set; }

		[ProtoMember(3)]
		public string HorizonClientVersion { get; set; }

		[ProtoMember(4)]
		public string DeviceModel { get; set; }

		[ProtoMember(5)]
		public string DeviceManufacturer { get; set; }

		[ProtoMember(6)]
		public string DeviceConsolidatedInfo { get; set; }

		[ProtoMember(7)]
		public List<JSONInspectionData> InspectionData { get; set; }
	}

	[Serializable]
	[ProtoContract]
	public class JSONInspectionData
	{
		[ProtoMember(1)]
		public int InspectionID { get; set; }

		[ProtoMember(2)]
		public List<JSONCustomNoteWithData> CustomNotesWithData { get; set; }

		[ProtoMember(3)]
		public List<JSONNodeWithData> NodesWithData { get; set; }

		/// <summary>
		/// A deep copy: it shares no list, entry or photo with this one.
		/// </summary>
		public JSONInspectionData Clone()
		{
			// MemberwiseClone already copies the int and the string-free value fields, but it
			// leaves both lists shared with the source, which the next two lines replace.
			var copy = (JSONInspectionData)MemberwiseClone();
			// The null-conditional keeps a null list null in the copy instead of turning it into
			// an empty list; for a non-null list, each note is cloned, so a list of two notes with
			// three photos each yields two new notes holding six new photos.
			copy.CustomNotesWithData = CustomNotesWithData?.Select(c => c.Clone()).ToList();
			copy.NodesWithData = NodesWithData?.Select(n => n.Clone()).ToList();
			return copy;
		}
	}

	[Serializable]
	[ProtoContract]
	public class JSONNodeWithData
	{
		[ProtoMember(1)]
		public Guid ClientSideNodeWithDataID { get; set; }

		[ProtoMember(2)]
		public Guid? PK_NodeWithDataID { get; set; }

		[ProtoMember(3)]
		public int FK_InspectionID { get; set; }

		[ProtoMember(4)]
		public int FK_NodeDropDownItemID { get; set; }

		[ProtoMember(5)]
		public string Notes { get; set; }

		[ProtoMember(6)]
		public string Location { get; set; }

		[ProtoMember(7)]
		public string Task { get; set; }

		[ProtoMember(8)]
		public string Timeframe { get; set; }

		[ProtoMember(9)]
		public string Cost { get; set; }

		[ProtoMember(10)]
		public bool IsInBottomLine { get; set; }

		[ProtoMember(11)]
		public string ModelNumber { get; set; }

		[ProtoMember(12)]
		public string SerialNumber { get; set; }

		[ProtoMember(13)]
		public bool IsSynced { get; set; }

		[ProtoMember(14)]
		public bool PendingDelete { get; set; }

		[ProtoMember(15)]
		public bool DeleteConfirmed { get; set; }

		[ProtoMember(16)]
		public List<JSONPhoto> Photos { get; set; }

		public JSONNodeWithData Clone()
		{
			// Strings and Guids copied here can stay shared because they are immutable; only the
			// mutable photo list needs replacing.
			var copy = (JSONNodeWithData)MemberwiseClone();
			// Each photo is cloned as well, so changing a copied photo's caption or bytes leaves
			// the source node's photos untouched.
			copy.Photos = Photos?.Select(p => p.Clone()).ToList();
			return copy;
		}
	}

	[Serializable]
	[ProtoContract]
	public class JSONCustomNoteWithData
	{
		[ProtoMember(1)]
		public Guid ClientSideCustomNotesWithDataID { get; set; }

		[ProtoMember(2)]
		public Guid? PK_CustomNotesWithDataID { get; set; }

		[ProtoMember(3)]
		public int FK_InspectionID { get; set; }

		[ProtoMember(4)]
		public int? FK_CustomNoteID { get; set; }

		[ProtoMember(5)]
		public string TemplatedNote { get; set; }

		[ProtoMember(6)]
		public string FreeFormNote { get; set; }

		[ProtoMember(7)]
		public int FK_CategoryID { get; set; }

		[ProtoMember(8)]
		public int FK_ClassificationID { get; set; }

		[ProtoMember(9)]
		public int FK_NodeID { get; set; }

		[ProtoMember(10)]
		public int FK_SubCategoryID { get; set; }

		[ProtoMember(11)]
		public string Location { get; set; }

		[ProtoMember(12)]
		public string Task { get; set; }

		[ProtoMember(13)]
		public string Timeframe { get; set; }

		[ProtoMember(14)]
		public string Cost { get; set; }

		[ProtoMember(15)]
		public bool IsInBottomLine { get; set; }

		[ProtoMember(16)]
		public string LinkURL { get; set; }

		[ProtoMember(17)]
		public string LinkText { get; set; }

		[ProtoMember(18)]
		public string ModelNumber { get; set; }

		[ProtoMember(19)]
		public string SerialNumber { get; set; }

		[ProtoMember(20)]
		public bool IsSynced { get; set; }

		[ProtoMember(21)]
		public bool PendingDelete { get; set; }

		[ProtoMember(22)]
		public bool DeleteConfirmed { get; set; }

		[ProtoMember(23)]
		public List<JSONPhoto> Photos { get; set; }

		[ProtoMember(24)]
		public string Implications { get; set; }

		public JSONCustomNoteWithData Clone()
		{
			var copy = (JSONCustomNoteWithData)MemberwiseClone();
			// Same pattern as the node's Clone: the copied note gets its own photo list, and a
			// null list stays null.
			copy.Photos = Photos?.Select(p => p.Clone()).ToList();
			return copy;
		}
	}

	[Serializable]
	[ProtoContract]
	public class JSONPhoto
	{
		[ProtoMember(1)]
		public Guid PK_InspectionImageID { get; set; }
		[ProtoMember(2)]
		public byte[] Photo { get; set; }
		[ProtoMember(3)]
		public string Caption { get; set; }
		[ProtoMember(4)]
		public string Filename { get; set; }

		[ProtoMember(5)]
		public bool IsDirty { get; set; }

		public JSONPhoto Clone()
		{
			var copy = (JSONPhoto)MemberwiseClone();
			// Array.Clone is shallow, but for a byte array that means every byte is copied into a
			// new buffer; a null Photo stays null because the cast accepts null.
			copy.Photo = (byte[])Photo?.Clone();
			return copy;
		}
	}

	[Serializable]
	[ProtoContract]
	public class UnboundPhotoSyncPackage
	{
		[ProtoMember(1)]
		public Guid UserID { get; set; }

		/// <summary>
		/// Each int key maps to its own photo list, and a key present with an empty list is
		/// distinct from an absent key.
		/// </summary>
		[ProtoMember(2)]
		public Dictionary<int, List<JSONPhoto>> UnboundPhotos { get; set; }
	}
}
