/*
 * Task object handle for a query item, holding a URL, injection query data and optional
 * credentials. The copy constructor shares the two strings but clones the credentials;
 * GetKnownTypes names CmCredentials for the serializer through the contract's KnownTypes entry.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles
{
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class QueryItem : TaskObjectHandle
	{
		public QueryItem()
		{
		}

		private QueryItem(QueryItem other)
			: base(other)
		{
			Url = other.Url;
			InjectionQueryData = other.InjectionQueryData;
			if (other.Credentials != null)
			{
				// A Clone result that is not CmCredentials leaves Credentials null.
				Credentials = other.Credentials.Clone() as CmCredentials;
			}
		}

		[CmDataMember]
		public string Url { get; set; }

		public override ObjectHandleType Type
		{
			get { return ObjectHandleType.QueryItem; }
		}

		[CmDataMember]
		public string InjectionQueryData { get; set; }

		[CmDataMember]
		public CmCredentials Credentials { get; set; }

		public override object Clone()
		{
			return new QueryItem(this);
		}

		private static IEnumerable<Type> GetKnownTypes()
		{
			return new List<Type> { typeof(CmCredentials) };
		}
	}
}
