/*
 * Builds rich-text strings for counters, ranges and timers, marking shortfalls and losses red and
 * gains green with color tags. Dates and spans are formatted in the current text culture.
 */
using System;
using UnityEngine;

namespace Rendania.Services {
    public class RichTextService : Service, IRichTextService {

        public string GetRichRangeText(int current, int required) {
            // A requirement met or exceeded prints plain. A shortfall colors only the current
            // value, so 3 of 5 gives 3 in the red tag followed by /5.
            if (current >= required) {
                return $"{current}/{required}";
            }
            return $"<color=#FF2A00>{current}</color>/{required}";
        }

        public string GetRichReversedRangeText(int current, int required) {
            // Reversed check: staying at or under the limit prints plain, and going over marks the
            // current value red.
            if (current <= required) {
                return $"{current}/{required}";
            }
            return $"<color=#FF2A00>{current}</color>/{required}";
        }

        public string GetRichPercRangeText(float current, float required) {
            if (current >= required) {
                return $"{current}/{required}";
            }
            // A shortfall is shown as floored percentages, so 0.456 of 0.5 becomes 45/50; the met
            // case above prints the raw floats.
            return $"<color=#FF2A00>{Mathf.FloorToInt(current * 100)}</color>/{Mathf.FloorToInt(required * 100)}";
        }

        public string GetColoredCounter(int amount, bool reverseColors = false, bool forceNoPlus = false) =>
            GetColorTagFor(amount, reverseColors) + GetFormatedCounter(amount, forceNoPlus) + "</color>";

        public string GetFormatedCounter(int amount, bool forceNoPlus = false) {
            if (amount == 0) {
                return "0";
            }
            if (!forceNoPlus) {
                // Custom format sections are positive;negative;zero, so 5 gives +5 and -3 takes
                // the sign written in the second section. Zero is handled above.
                return amount.ToString("+0;‑0;");
            } else {
                return amount.ToString("0;‑0;");
            }
        }

        string GetColorTagFor(int amount, bool reverseColors) {
            // Normally only positive amounts are green. With reverseColors, zero and negatives are
            // green instead, so zero is red only without reverse.
            if (!reverseColors && amount > 0 || reverseColors && amount <= 0) {
                return "<color=#52AD11>";
            } else {
                return "<color=#FF2A00>";
            }
        }

        public string GetMinSecTimer(float seconds) {
            if (seconds < 0) {
                return "-";
            }
            var time = TimeSpan.FromSeconds(seconds);
            // For example, 3725 seconds gives 01:02:05 and 65 seconds gives 01:05.
            if (time.TotalHours >= 1) {
                return time.ToString(@"hh\:mm\:ss");
            }
            return time.ToString(@"mm\:ss");
        }

        public string FormatDate(DateTime date, string format) {
            return date.ToString(format, TextsService.CurrentCulture);
        }

        public string FormatSpan(TimeSpan span, string format) {
            return span.ToString(format, TextsService.CurrentCulture);
        }

    }

}
