/*
 * Immutable calendar date and time with a zone value and a flag that marks the default instance as
 * empty. Only the parameterless constructor sets that flag, and the six-argument constructor
 * stores a zone of 0. DisplayString formats just the year, month and day.
 */
using System.Text;
namespace Elnovik.Mime.Mail
{
	public class Date
	{
		private bool mIsNull;
		private int mYear;
		private int mMonth;
		private int mDay;
		private int mHour;
		private int mMinute;
		private int mSecond;
		private int mZone;

		public Date()
		{
			// The empty instance still holds 1970-01-01 00:00:00, so callers must check IsNull
			// rather than the field values.
			mIsNull = true;
			mYear = 1970;
			mMonth = 1;
			mDay = 1;
			mHour = 0;
			mMinute = 0;
			mSecond = 0;
			mZone = 0;
		}

		public Date(int year, int month, int day, int hour, int minute, int second)
		{
			mIsNull = false;
			mYear = year;
			mMonth = month;
			mDay = day;
			mHour = hour;
			mMinute = minute;
			mSecond = second;
			mZone = 0;
		}
		
		public Date(int year, int month, int day, int hour, int minute, int second, int zone)
		{
			mIsNull = false;
			mYear = year;
			mMonth = month;
			mDay = day;
			mHour = hour;
			mMinute = minute;
			mSecond = second;
			mZone = zone;
		}

		public bool IsNull
		{
			get { return mIsNull; }
		}

		public int Year
		{
			get { return mYear; }
		}

		public int Month
		{
			get { return mMonth; }
		}

		public int Day
		{
			get { return mDay; }
		}

		public int Hour
		{
			get { return mHour; }
		}

		public int Minute
		{
			get { return mMinute; }
		}

		public int Second
		{
			get { return mSecond; }
		}
		
		public int Zone
		{
			get { return mZone; }
		}

		public string DisplayString
		{
			get {
				StringBuilder sb = new StringBuilder(16);
				// Each digit comes from integer division and remainder by 10, giving fixed-width
				// zero-padded fields: year 2004, month 7, day 3 gives 2004-07-03, and a year above
				// 9999 keeps only its last four digits.
				sb.Append((char) (mYear/1000 % 10 + '0'));
				sb.Append((char) (mYear/100 % 10 + '0'));
				sb.Append((char) (mYear/10 % 10 + '0'));
				sb.Append((char) (mYear/1 % 10 + '0'));
				sb.Append('-');
				sb.Append((char) (mMonth/10 % 10 + '0'));
				sb.Append((char) (mMonth/1 % 10 + '0'));
				sb.Append('-');
				sb.Append((char) (mDay/10 % 10 + '0'));
				sb.Append((char) (mDay/1 % 10 + '0'));
				return sb.ToString();
			}
		}
	}
}
