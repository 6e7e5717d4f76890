using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ECtiClientLib;

namespace Jallavik.Client.DatabaseAddinCommons
{
	/// <summary>
	/// List of contacts accesible from COM
	/// </summary>
    public class COMContactsList : IECOMContacts4
    {
        private List<IECOMContact4> _l = new List<IECOMContact4>();

        public void Add(IECOMContact4 pContact)
        {
            _l.Add(pContact);
        }

        public void Clear()
        {
            _l.Clear();
        }

		/// <summary>
		/// Get the count of items in the list
		/// </summary>
		public int Count
        {
            get
            {
                return _l.Count;
            }
        }
		
		object IECOMContacts4.this[int Index] => _l[Index];
		/// <summary>
		/// Get one item
		/// </summary>
		public IECOMContact4 this[int Index] => _l[Index];

		/// <summary>
		/// Get a natural iterator
		/// </summary>
		/// <returns>list</returns>
		public IEnumerator GetEnumerator()
        {
            return _l.GetEnumerator();
        }

		/// <summary>
		/// Get a natural iterator typesafe
		/// </summary>
		/// <returns>list</returns>
		public IEnumerable<IECOMContact4> GetGenericEnumerator()
		{
			return _l.AsEnumerable();
		}

		/// <summary>
		/// Removes one item of the list
		/// </summary>
		/// <param name="pContact">the item</param>
		public void Remove(IECOMContact4 pContact)
        {
            _l.Remove(pContact);
        }

        
    }
}
