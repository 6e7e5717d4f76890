using System;
using System.Diagnostics;
using NLog;

namespace Jallavik.Client.DatabaseAddinCommons {
	/// <summary>
	/// MeasureExecutionTime is measure the time the execution of the code while the lifetime of the object
	/// </summary>
	/// <example>
	/// using( new MeasureExecutionTime( "name" ) )
	/// {
	///   //your code
	/// }
	/// </example>
	public class MeasureExecutionTime : IDisposable {
		readonly Stopwatch _stopwatch;
		readonly string _name;
		static Logger _log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Creates a new MeasureExecutionTime object and log the start time
		/// </summary>
		/// <param name="name">The message</param>
		public MeasureExecutionTime( string name ) {
			_name = name;
			_stopwatch = new Stopwatch();

			_stopwatch.Start();
			_log.Trace( "begin: {0}", _name );
		}
        /// <summary>
        /// Log the elapsed time since the created of the object
        /// </summary>
        public void Dispose()
        {
            _stopwatch.Stop();
            _log.Trace("{0} took {1:n0} ms", _name, _stopwatch.ElapsedMilliseconds);
        }
    }
}
