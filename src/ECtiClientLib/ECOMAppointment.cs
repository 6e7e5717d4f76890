using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;




#pragma warning disable 1591

namespace ECtiClientLib
{
	#region Appointment

	/// <summary>
	/// A calendar appointment
	/// </summary>
	[ComImport()]
	[Guid("855E0F93-F890-45E6-B3E6-4FDB2FEA1148")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IECOMAppointment
	{
		/// <summary>
		/// Unique identifier to identify the appointment
		/// </summary>

		[DispId(1)]
		string InstanceKey
		{
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(1)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		/// <summary>
		/// Workplace EntryID 
		/// </summary>
		[DispId(2)]
		string EntryID
		{
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(2)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		/// <summary>
		/// Name of the owner of the appointment
		/// </summary>
		[DispId(3)]
		string OwnerName
		{
			[DispId(3)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(3)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		/// <summary>
		/// Entry source name like Microsoft Exchange, Lotus Notes, UCServer Database ...
		/// </summary>
		[DispId(4)]
		string DataSource
		{
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(4)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		/// <summary>
		/// Start date and time of appointment
		/// </summary>
		[DispId(5)]
		DateTime Start
		{
			[DispId(5)]
			get;
			[DispId(5)]
			[param: In]
			set;
		}

		/// <summary>
		/// End date and time of appointment
		/// </summary>
		[DispId(6)]
		DateTime End
		{
			[DispId(6)]
			get;
			[DispId(6)]
			[param: In]
			set;
		}

		/// <summary>
		/// Duration of the appointment in minutes
		/// </summary>
		[DispId(7)]
		int Duration
		{
			[DispId(7)]
			get;
			[DispId(7)]
			[param: In]
			set;
		}

		/// <summary>
		/// Appointment subject
		/// </summary>
		[DispId(8)]
		string Subject
		{
			[DispId(8)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(8)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		/// <summary>
		/// Appointment location
		/// </summary>
		[DispId(9)]
		string Location
		{
			[DispId(9)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(9)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		/// <summary>
		/// Appointment notes/body
		/// </summary>
		[DispId(10)]
		string Body
		{
			[DispId(10)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(10)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		/// <summary>
		/// Appointment lasts all day
		/// </summary>
		[DispId(11)]
		int AllDay
		{
			[DispId(11)]
			get;
			[DispId(11)]
			[param: In]
			set;
		}

		/// <summary>
		/// Appointment show my time as (0 = Free, 1 - Tentative, 2 - Busy, 3 - Out of Office, 4 - Work Elsewhere)
		/// </summary>
		[DispId(12)]
		int Status
		{
			[DispId(12)]
			get;
			[DispId(12)]
			[param: In]
			set;
		}

		/// <summary>
		/// Appointment category
		/// </summary>
		[DispId(13)]
		string Category
		{
			[DispId(13)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(13)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		/// <summary>
		/// Appointment priority (0 = low, 1 = normal, 2 = high)
		/// </summary>
		[DispId(14)]
		int Importance
		{
			[DispId(14)]
			get;
			[DispId(14)]
			[param: In]
			set;
		}

		/// <summary>
		/// Appointment confidentiality setting (0 = Normal, 1 - Personal, 2 - Private, 3 - Confidential)
		/// </summary>
		[DispId(15)]
		int Sensitivity
		{
			[DispId(15)]
			get;
			[DispId(15)]
			[param: In]
			set;
		}

		/// <summary>
		/// Get a custom appointment field
		/// </summary>
		/// <param name="bstrKey">Key of the field</param>
		/// <returns>Value of the field</returns>
		[DispId(16)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFieldValue([MarshalAs(UnmanagedType.BStr), In] string bstrKey);
	}

	/// <summary>
	/// A list of appointments
	/// </summary>
	[ComImport()]
	[Guid("A501530B-472D-4FDD-A0BE-C6FC627ACD95")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IECOMAppointments : IEnumerable
	{
		/// <summary>
		/// Enumerator over the appointments
		/// </summary>
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();

		/// <summary>
		/// Get appointment item at index
		/// </summary>
		/// <param name="Index">Collection index</param>

		[DispId(0)]
		object this[[In] int Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }

		/// <summary>
		/// Count of appointments in the collection
		/// </summary>
		[DispId(1)]
		int Count { [DispId(1)] get; }

		/// <summary>
		/// Add an appointment to the collection
		/// </summary>
		/// <param name="pAppointment">An appointment</param>
		[DispId(2)]
		void Add([In, MarshalAs(UnmanagedType.Interface)] ECOMAppointment pAppointment);

		/// <summary>
		/// Remove an appointment from the collection
		/// </summary>
		/// <param name="pAppointment">An appointment</param>
		[DispId(3)]
		void Remove([In, MarshalAs(UnmanagedType.Interface)] ECOMAppointment pAppointment);

		/// <summary>
		/// Clear the appointment collection
		/// </summary>
		[DispId(4)]
		void Clear();
	}

	#endregion

#pragma warning restore 1591

}
