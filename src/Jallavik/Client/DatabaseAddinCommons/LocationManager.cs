/*
 * Connects to a running location-manager COM object and subscribes to its events, so that location
 * changes are pushed into native ELocation.dll state. The object pointer is static and shared by
 * every LocationManager instance and by the static formatting methods. Exit detaches the event
 * sink and clears the pointer, so the next constructor connects again.
 */
using System.Threading.Tasks;
using ECtiClientLib;

namespace Jallavik.Client.DatabaseAddinCommons
{
    public class LocationManager
    {
        private int _locationManagerEventHandlerCookie;

        private LocationManagerEventHandler _locManagerEventHandler;

        /// <summary>
        /// Set by the first constructor and cleared by Exit. FormatNumberToDisplay needs it to be
        /// non-null.
        /// </summary>
        private static object ptrLocationManager;

        private System.Runtime.InteropServices.ComTypes.IConnectionPoint _connectionPoint;

        /// <summary>
        /// Once the shared pointer is set, later instances return at once, so their own
        /// _connectionPoint stays null and their cookie stays 0.
        /// </summary>
        public LocationManager()
        {
            if (ptrLocationManager != null)
                return;

            var clsId = new System.Guid("76E46409-B944-4717-A9D9-6A665FE1AD72");
            // The returned status is not checked, so a failed lookup surfaces at the cast that
            // follows.
            NativeMethods.GetActiveObject(ref clsId, System.IntPtr.Zero, out ptrLocationManager);

            var iid = new System.Guid("E11CA9C9-C8AC-4916-B8DB-5A2F204CC85D");
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)ptrLocationManager).FindConnectionPoint(ref iid, out _connectionPoint);

            if (_connectionPoint != null)
            {
                _locManagerEventHandler = new LocationManagerEventHandler((IECOMLocationManager)ptrLocationManager);
                // The cookie from Advise is the only handle Exit can pass to Unadvise.
                _connectionPoint.Advise(_locManagerEventHandler, out _locationManagerEventHandlerCookie);
            }

            // Runs Initialise on a thread-pool task, so the constructor does not wait for the
            // native call.
            Task.Factory.StartNew(() =>
            {
                Initialise();
            });
        }

        /// <summary>
        /// Unadvises first, then clears the shared pointer. Any exception is swallowed, so Exit
        /// never throws.
        /// </summary>
        public void Exit()
        {
            try
            {
                if (_locationManagerEventHandlerCookie != 0)
                    _connectionPoint.Unadvise(_locationManagerEventHandlerCookie);

                ptrLocationManager = null;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// A null or empty number returns "" without calling the native code. Otherwise a
        /// 255-character buffer is passed by reference with length 255, and the string marshalled
        /// back is returned.
        /// </summary>
        public static string FormatNumberSuperCanonic(string number, uint formatOptions = 0)
        {
            if (string.IsNullOrEmpty(number))
                return "";

            var s = new string('\0', 255);
            NativeMethods.FormatNumberSupercanonicEx(number, formatOptions, ref s, 255);
            return s;
        }

        public static string FormatNumberToDisplay(string number)
        {
            if (string.IsNullOrEmpty(number))
                return "";

            return ((IECOMLocationManager)ptrLocationManager).FormatNumberToDisplay(number);
        }

        private void Initialise()
        {
            var s = new string(' ', 255);
            NativeMethods.FormatNumberSupercanonicEx("", 0, ref s, 255);
        }
    }

    /// <summary>
    /// Receives location events from the COM object and copies the new location data into
    /// ELocation.dll.
    /// </summary>
    class LocationManagerEventHandler : IECOMLocationManagerEvents
    {
        private IECOMLocationManager _locationManager;

        public LocationManagerEventHandler(IECOMLocationManager locationManager)
        {
            _locationManager = locationManager;
        }

        /// <summary>
        /// Sets the current location ID before storing its data. The information-changed handler
        /// only refreshes the data.
        /// </summary>
        public void OnLocationChanged(string bstrLocationID)
        {
            NativeMethods.SetCurrentLocationID(bstrLocationID);
            var s = _locationManager.GetLocationInformationData(bstrLocationID);
            NativeMethods.SetLocationData(bstrLocationID, s);
        }

        public void OnLocationInformationChanged(string bstrLocationID)
        {
            var s = _locationManager.GetLocationInformationData(bstrLocationID);
            NativeMethods.SetLocationData(bstrLocationID, s);
        }
    }
}
