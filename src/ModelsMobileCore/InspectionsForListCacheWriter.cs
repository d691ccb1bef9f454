/*
 * Stores and loads the inspection list as a text file through the injected file and
 * IHorizonSerializable services. Writes let exceptions reach the caller, while reads turn any
 * failure or null result into an empty package rather than an exception or null.
 */
using System.Collections.Generic;

namespace ModelsMobileCore
{
	public class InspectionsForListCacheWriter : IInspectionsForListCacheWriter
	{
		private const string INSPECTIONLISTCACHEFILENAME = "InspectionListCache";
		private IAppTextFileReaderWriter _fileWriter;
		private IHorizonSerializable _serializer;

		public InspectionsForListCacheWriter(IAppTextFileReaderWriter fileWriter, IHorizonSerializable serializer)
		{
			_fileWriter = fileWriter;
			_serializer = serializer;
		}

		/// <summary>
		/// There is no try/catch here, so a serialization or file error reaches the caller.
		/// </summary>
		public void WriteToDisk(ModelsMobileCore.InspectionsForListPackage cache)
		{
            _fileWriter.WriteTextFile(INSPECTIONLISTCACHEFILENAME, _serializer.Serialize(cache));
		}

		public ModelsMobileCore.InspectionsForListPackage GetFromDisk()
		{
			ModelsMobileCore.InspectionsForListPackage package;
			try
			{
                package = _serializer.Deserialize<InspectionsForListPackage>(_fileWriter.ReadTextFile(INSPECTIONLISTCACHEFILENAME));
			}
			catch
			{
				// couldn't deserialize for some reason so return a new empty list as if there's nothing in the local cache
				return new ModelsMobileCore.InspectionsForListPackage
				{
					InspectionsForList = new System.Collections.Generic.List<ModelsMobileCore.InspectionForList>()
				};
			}
			// A read that succeeds but yields null gets the same empty package as a failed read,
			// so this method does not return null.
			if (package == null)
			{
				package = new ModelsMobileCore.InspectionsForListPackage
				{
					InspectionsForList = new System.Collections.Generic.List<ModelsMobileCore.InspectionForList>()
				};
			}
			return package;
		}
	}
}
