/*
 * Keeps tasks in an in-memory list and exposes them to COM through IECOMTasks. Callers can add,
 * remove, clear, count and enumerate them, and the indexer reads them with 1-based positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ECtiClientLib;

namespace Jallavik.Client.DatabaseAddinCommons
{
    public class COMTasksList : IECOMTasks
    {
        private List<IECOMTask> _l = new List<IECOMTask>();

        public void Add(ECOMTask pTask)
        {
            _l.Add(pTask);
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


        /// <summary>
        /// Index 1 maps to _l[0]; with three tasks, Index 0 or 4 falls outside 0..2 after the
        /// decrement and raises an automation error.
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

        public IEnumerator GetEnumerator()
        {
            return _l.GetEnumerator();
        }

        /// <summary>
        /// Removes only the first equal entry and does nothing if the task is absent.
        /// </summary>
        public void Remove(ECOMTask pTask)
        {
            _l.Remove(pTask);
        }
    }
}
