/*
 * Keeps appointments in an in-memory list and exposes them to COM through IECOMAppointments.
 * Callers can add, remove, clear, count and enumerate them, and the indexer reads them with
 * 1-based positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ECtiClientLib;

namespace Jallavik.Client.DatabaseAddinCommons
{
    [ComVisible(true)]
    public class COMAppointmentsList : IECOMAppointments
    {
        private List<IECOMAppointment> _l = new List<IECOMAppointment>();

        public void Add(ECOMAppointment pAppointment)
        {
            _l.Add(pAppointment);
        }

        public void Clear()
        {
            _l.Clear();
        }

        public int Count
        {
            get
            {
                return _l.Count;
            }
        }

        /// <summary>
        /// The index is 1-based: with two items, Index 1 returns _l[0], while Index 0 or 3 falls
        /// outside 0..1 after the decrement and raises an automation error.
        /// </summary>
        public object this[int Index]
        {
            get
            {
                Index--; // the caller counts from index 1
                if (Index < 0 || (Index >= _l.Count))
                    Marshal.ThrowExceptionForHR(-1); // Raise a automation error
                return _l[Index];
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _l.GetEnumerator();
        }

        /// <summary>
        /// Removes only the first equal entry and does nothing if the item is absent.
        /// </summary>
        public void Remove(ECOMAppointment pAppointment)
        {
            _l.Remove(pAppointment);
        }
    }
}
