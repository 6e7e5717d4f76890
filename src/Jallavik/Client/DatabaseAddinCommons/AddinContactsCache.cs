/*
 * Holds a list of contacts and a key/value side dictionary in memory, and stores both in a file
 * through a DataContractSerializer wrapped in a versioned StorageContract. Each list-changing
 * member sets IsDirty. A one-minute timer calls Save, which writes only when something changed,
 * while Clear and ReplaceAll write at once. Load must be called to fill the cache from the file,
 * and any read error or version mismatch leaves an empty list. The search methods scan the list in
 * order and add matches to a COM output collection until MaxNumEntries is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Timers;
using ECtiClientLib;
using NLog;

namespace Jallavik.Client.DatabaseAddinCommons
{
	public class AddinContactsCache : IList<COMContact>
	{
		/// <summary>
		/// Shape written to and read from the file; Load compares Version with CurrentVersion so
		/// that a file in another format is rejected instead of half-read.
		/// </summary>
		[DataContract]
		class StorageContract
		{
			/// <summary>
			/// A null dictionary is left out of the file, and reading such a file gives back null,
			/// which is why GetAdditionalData and SetAdditionalData test for null.
			/// </summary>
			[DataMember(EmitDefaultValue = false)]
			public Dictionary<string, object> AdditionalData;

			[DataMember]
			public List<COMContact> Data;

			[DataMember]
			public string Version;
			public static string CurrentVersion = "1.2";
		}

		const bool bEncrypt = false;
		const bool bSaveBinary = false;


		static Logger _log = LogManager.GetCurrentClassLogger();
		Dictionary<string, object> _additionalData = new Dictionary<string, object>();
		List<COMContact> _data = new List<COMContact>();
		string _filename;
		/// <summary>
		/// Extra known types let the serializer accept runtime types that the contract does not
		/// declare, such as the values held as object in AdditionalData.
		/// </summary>
		DataContractSerializer _serializer;
		Timer _writeTimer;

		public AddinContactsCache(string fileName, IEnumerable<Type> knownTypes)
		{
			_filename = fileName;
			if (knownTypes == null)
			{
				_serializer = new DataContractSerializer(typeof(StorageContract));
			}
			else
			{
				_serializer = new DataContractSerializer(typeof(StorageContract), knownTypes);
			}

			// The timer starts here, so periodic saves begin before Load is called;
			// System.Timers.Timer raises Elapsed on a pool thread, and Save takes a lock for that
			// reason.
			_writeTimer = new Timer();
			_writeTimer.Elapsed += WriteTimer_Elapsed;
			// 60 seconds
			_writeTimer.Interval = TimeSpan.FromMinutes(1).TotalMilliseconds;
			_writeTimer.Start();
		}

		public int Count
		{
			get { return _data.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Set by every mutating member and cleared only after a successful write; Save skips
		/// writing while it is false unless forced.
		/// </summary>
		bool IsDirty { get; set; }

		public COMContact this[int index]
		{
			get { return _data[index]; }
			set
			{
				IsDirty = true;
				_data[index] = value;
			}
		}

		public void Add(COMContact item)
		{
			IsDirty = true;
			_data.Add(item);
		}

		public void AddRange(IEnumerable<COMContact> e)
		{
			IsDirty = true;
			_data.AddRange(e);
		}

		/// <summary>
		/// Also drops the additional data and writes at once, so the file is emptied now rather
		/// than on the next tick.
		/// </summary>
		public void Clear()
		{
			IsDirty = true;
			_data.Clear();
			_additionalData.Clear();
			Save(forceSave: true);
		}

		/// <summary>
		/// Copies both inputs into new collections, so later changes to the caller's collections do
		/// not reach the cache; a null input gives an empty collection.
		/// </summary>
		public void ReplaceAll(IEnumerable<COMContact> data, IDictionary<string, object> additionalData = null)
		{
			IsDirty = true;
			_data = data != null ? new List<COMContact>(data) : new List<COMContact>();
			_additionalData = additionalData != null ? new Dictionary<string, object>(additionalData) : new Dictionary<string, object>();
			Save(forceSave: true);
		}

		public bool Contains(COMContact item)
		{
			return _data.Contains(item);
		}

		public void CopyTo(COMContact[] array, int arrayIndex)
		{
			_data.CopyTo(array, arrayIndex);
		}

		public IEnumerable<COMContact> DoSearch()
		{
			return null;
		}

		public COMContact Find(Predicate<COMContact> p)
		{
			return _data.Find(p);
		}

		/// <summary>
		/// Tries to obtain additional data, that was stored with the cache. Can return null. 
		/// </summary>
		public T GetAdditionalData<T>(string key)
			where T : class
		{
			if (_additionalData == null)
			{
				return default(T);
			}

			if(_additionalData.TryGetValue(key, out var additionalDataObj))
			{
				// A value of another type gives null, the same as a missing key.
				return additionalDataObj as T;
			}

			return default(T);
		}

		public void SetAdditionalData(string key, object value)
		{
			if (_additionalData == null)
			{
				_additionalData = new Dictionary<string, object>();
			}
			IsDirty = true;
			_additionalData[key] = value;
		}

		public IEnumerator<COMContact> GetEnumerator()
		{
			return _data.GetEnumerator();
		}

		public int IndexOf(COMContact item)
		{
			return _data.IndexOf(item);
		}

		public void Insert(int index, COMContact item)
		{
			IsDirty = true;
			_data.Insert(index, item);
		}

		/// <summary>
		/// Returns true only when the file is read and its version matches; on failure the list is
		/// reset to empty, but _additionalData keeps its previous value.
		/// </summary>
		public bool Load()
		{
			if (_filename == null)
			{
				return false;
			}

			if (!File.Exists(_filename))
			{
				_log.Warn("Cache {0} not found.", _filename);
				return false;
			}

			try
			{
				using (var measure = new MeasureExecutionTime(String.Format("Loading {0} from disc.", _filename)))
				using (var input = File.OpenRead(_filename))
				{
					var contract = _serializer.ReadObject(input) as StorageContract;

					// For example, a file saved with Version "1.1" throws here and goes through
					// the catch below.
					if (contract.Version != StorageContract.CurrentVersion)
					{
						throw new System.Exception("Version mismatch.");
					}
					// IsDirty is left unchanged, so freshly loaded data is not written back until
					// something changes.
					_data = contract.Data;
					_additionalData = contract.AdditionalData;
					return true;
				}
			}
			catch (Exception e)
			{
				_log.Warn("Could not load cache, {0} : {1}", _filename, e.Message);
				_data = new List<COMContact>();
				return false;
			}
		}

		public bool Remove(COMContact item)
		{
			IsDirty = true;
			return _data.Remove(item);
		}

		public int RemoveAll(Predicate<COMContact> p)
		{
			IsDirty = true;
			return _data.RemoveAll(p);
		}

		public void RemoveAt(int index)
		{
			IsDirty = true;
			_data.RemoveAt(index);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _data.GetEnumerator();
		}

		protected void Save(bool forceSave = false)
		{
			if (_filename == null)
			{
				return;
			}

			lock (this)
			{
				// Timer ticks pass forceSave false, so an unchanged cache is not rewritten every
				// minute.
				if (forceSave || IsDirty)
				{
					string tmpFile = null;
					try
					{
						using (var measure = new MeasureExecutionTime(String.Format("Saving {0} to disc.", _filename)))
						{
							var dir = Path.GetDirectoryName(_filename);
							if (!String.IsNullOrEmpty(dir))
							{
								Directory.CreateDirectory(dir);
							}

							// Writing to a sibling temp file and then swapping it in leaves the
							// existing file untouched if serialization fails partway.
							tmpFile = _filename + ".tmp";

							var contract = new StorageContract();
							contract.Version = StorageContract.CurrentVersion;
							contract.Data = _data;
							contract.AdditionalData = _additionalData;

							using (var output = File.Create(tmpFile))
							{
								_serializer.WriteObject(output, contract);
							}

							if (File.Exists(_filename))
							{
								// No backup file is kept; true ignores metadata merge errors
								// during the replace.
								File.Replace(tmpFile, _filename, null, true);
							}
							else
							{
								File.Move(tmpFile, _filename);
							}
							// Reached only after the new file is in place; on an exception the
							// flag stays set, so the next tick tries again.
							IsDirty = false;
						}
					}
					catch (Exception e)
					{
						// Removes a partly written temp file so it does not linger next to the
						// cache.
						if (!String.IsNullOrEmpty(tmpFile) && File.Exists(tmpFile))
						{
							File.Delete(tmpFile);
						}
						_log.Error("Error writing cache {0},: {1}", _filename, e.Message);
					}
				}
			}
		}

		void WriteTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			_log.Trace("Timer elapsed, checking cache {0}...", _filename);
			Save();
		}


		public void Close()
		{
			// Stops further periodic saves, then flushes pending changes; the call is not forced,
			// so an unchanged cache is not rewritten.
			_writeTimer.Stop();
			Save();
		}

		#region Internal Database emulation



		/// <summary>
		/// Multifield search on ECOMContact, fill given outputcontacts
		/// </summary>
		public void DoMultifieldSearch(IFindOptions4 findOptions, IECOMContacts4 outContacts, List<string> additionalFields = null)
		{
			// Null entries are skipped, and the limit is checked before each candidate. Only
			// findOptions.LastName is used as the pattern, matched against company, last, first
			// and display names plus any requested extra fields.
			foreach (var contact in _data)
			{
				if (contact == null)
				{
					continue;
				}
				if (outContacts.Count >= findOptions.MaxNumEntries)
				{
					break;
				}

				var searchList = new List<string>();
				searchList.AddRange(new[] { contact.Company, contact.LastName, contact.FirstName, contact.DisplayName });

				if (additionalFields != null)
				{
					foreach (var addFieldKey in additionalFields)
					{
						searchList.Add(contact.GetFieldValue(addFieldKey));
					}
				}

				var searchArray = searchList.ToArray();

				if (SearchHelpers.MultifieldWildcardCompare(findOptions.LastName, searchArray))
				{
					outContacts.Add(contact);
				}

			}
		}

		public void DoDetailSearch(IFindOptions4 findOptions, IECOMContacts4 outContacts)
		{
			foreach (var contact in _data)
			{
				if (contact == null)
				{
					continue;
				}
				if (outContacts.Count >= findOptions.MaxNumEntries)
				{
					break;
				}

				// The match rule lives in SearchHelpers.DoDetailSearch; the limit and null
				// skipping work as in the multifield search.
				if (SearchHelpers.DoDetailSearch(contact, findOptions))
				{
					outContacts.Add(contact);
				}

			}
		}

		public void DoPhoneSearch(IFindOptions4 findOptions, IECOMContacts4 outContacts)
		{
			foreach (var contact in _data)
			{
				if (contact == null)
				{
					continue;
				}
				if (outContacts.Count >= findOptions.MaxNumEntries)
				{
					break;
				}

				// Matching is done by SearchHelpers.DoPhoneSearch, with the same limit and null
				// skipping.
				if (SearchHelpers.DoPhoneSearch(contact, findOptions))
				{
					outContacts.Add(contact);
				}

			}
		}
		#endregion
	}
}
