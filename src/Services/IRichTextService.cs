/*
 * Declares formatting helpers returning strings: int ranges of current against required, reversed
 * or as percentages, signed counters with optional colour, minute-second timers, and date and span
 * formats.
 */
using System;

namespace Rendania.Services {
	public interface IRichTextService : IService {
		string GetRichRangeText( int        current,       int required );
		string GetRichReversedRangeText( int current,       int required );
		string GetRichPercRangeText( float current,         float required );
		string GetFormatedCounter( int     amount,          bool forceNoPlus = false );
		/// <summary>
		/// Both flags are optional; naming the argument lets a caller set forceNoPlus alone.
		/// </summary>
		string GetColoredCounter( int      amount,          bool reverseColors = false, bool forceNoPlus = false );
		string GetMinSecTimer( float       seconds );
		string FormatDate( DateTime        date,            string format );
		string FormatSpan( TimeSpan        span,            string format );
	}
}
