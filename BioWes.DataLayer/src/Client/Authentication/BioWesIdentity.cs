/*
 * Adds an authentication flag and settable first and last names to the base identity, along with
 * format-based text output. The authentication flag is fixed at construction. ToString accepts
 * case-insensitive format codes, turns any null result into an empty string, and throws
 * FormatException for any code it does not recognise.
 */
using System;
using BioWes.DataLayer.Resources;

namespace BioWes.DataLayer.Client.Authentication
{
	sealed class BioWesIdentity : BaseBioWesIdentity, IFormattable
	{
		private bool _authenticated;
		private string _firstName;
		private string _lastName;		

		internal BioWesIdentity(string name, int id, bool authenticated) : base(name, id)
		{
			_authenticated = authenticated;
		}

		public override bool IsAuthenticated
		{
			get { return _authenticated; }
		}

		public override string FirstName
		{
			get
			{
				return _firstName;
			}

			set
			{
				_firstName = value;
			}
		}

		public override string LastName
		{
			get
			{
				return _lastName;
			}

			set
			{
				_lastName = value;
			}
		}

		#region IFormattable Members

		public string ToString(string format, IFormatProvider formatProvider)
		{
			string result = null;
			if (format == null)
			{
				// A null format falls back to the id when the name is null, in the same way as the
				// base ToString.
				result = Name ?? Id.ToString();
			}
			else
			{
				switch (format.ToUpperInvariant())
				{
					case "N":
						result = Name;						
						break;

					case "F":
						result = _firstName;
						break;

					case "L":
 						result = _lastName;
						break;

					case "FL":
						// Joins the names with a space only when both are non-empty; first "X"
						// with last "Y" gives "X Y", and a null first name with last "Y" gives
						// "Y".
						result = _firstName ?? string.Empty;
						if (!string.IsNullOrEmpty(_lastName))
						{
							if (!string.Empty.Equals(result))
								result += " ";
							result += _lastName;
						}
						break;

					case "FA":
						// Puts the last name first and adds ", " only when both are non-empty;
						// first "X" with last "Y" gives "Y, X".
						result = _lastName ?? string.Empty;
						if (!string.IsNullOrEmpty(_firstName))
						{
							if (!string.Empty.Equals(result))
								result += ", ";
							result += _firstName;
						}
						break;

					default:
						throw new FormatException(string.Format(Messages.BioWesIdentity_InvalidFormatString, format));
				}
			}

			return result ?? string.Empty;
		}

		#endregion
	}
}
