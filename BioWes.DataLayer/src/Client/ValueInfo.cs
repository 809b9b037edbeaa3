  /*
   * Holds one stored value record in read-only fields: a long id, protocol and template ids,
   * string, number and text fields, and a creation time. Value's internal constructor receives a
   * list of these records and passes it to its DataCollection.
   */
  using System;

namespace BioWes.DataLayer.Client
{
	internal class ValueInfo
	{
		private long _idValue;

		internal long Id
		{
			get
			{
				return _idValue;
			}
		}

		private int _idProtocol;

		private int _idValueTemplate;

		private string _stringValue;

		internal string StringValue
		{
			get
			{
				return _stringValue;
			}
		}

		private double _doubleValue;

		internal double DoubleValue
		{
			get
			{
				return _doubleValue;
			}
		}

		private string _textValue;

		internal string TextValue
		{
			get
			{
				return _textValue;
			}
		}

		private DateTime _createTime;

		internal DateTime CreateTime
		{
			get
			{
				return _createTime;
			}
		}

		internal ValueInfo(long idValue, int idProtocol, int idValueTemplate, string stringValue, double doubleValue, string textValue, DateTime createTime)
		{
			_idValue = idValue;
			_idProtocol = idProtocol;
			_idValueTemplate = idValueTemplate;
			_stringValue = stringValue;
			_doubleValue = doubleValue;
			_textValue = textValue;
			_createTime = createTime;
		}
	}
}
