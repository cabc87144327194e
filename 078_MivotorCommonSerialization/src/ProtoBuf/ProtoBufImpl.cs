using System;
using System.IO;
using global::ProtoBuf;

namespace Mivotor.Common.Serialization.ProtoBuf
{
	/// <summary>
	/// Binary (protocol buffers) serialization of [ProtoContract] objects through protobuf-net's default
	/// type model. A null object is written as no data (null bytes) and no data reads as null; a failure of
	/// the protobuf engine is thrown as <see cref="ProtoBufSerializationException"/>.
	/// </summary>
	public static class ProtoBufImpl
	{
		static ProtoBufImpl()
		{
			// Contracts carry DateTimeOffset members (client times of commands, audit records), which the
			// protobuf engine has no built-in form for.
			global::ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(DateTimeOffset), false).SetSurrogate(typeof(DateTimeOffsetSurrogate));
			// Transaction packages carry the versions of the data layer and of the vaults' schemas.
			global::ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(Version), false).SetSurrogate(typeof(VersionSurrogate));
		}

		public static void Serialize<T>(Stream destination, T instance)
		{
			try
			{
				Serializer.Serialize(destination, instance);
			}
			catch (Exception e) when (IsEngineFailure(e))
			{
				throw new ProtoBufSerializationException("Writing " + Describe(typeof(T), instance) + " failed.", e);
			}
		}

		public static T Deserialize<T>(Stream source)
		{
			try
			{
				return Serializer.Deserialize<T>(source);
			}
			catch (Exception e) when (IsEngineFailure(e))
			{
				throw new ProtoBufSerializationException("The data is no valid " + typeof(T).Name + "; it is damaged or written in another format.", e);
			}
		}

		public static byte[] SerializeToMemory<T>(T instance)
		{
			if (instance == null)
				return null;
			using (var stream = new MemoryStream())
			{
				Serialize(stream, instance);
				return stream.ToArray();
			}
		}

		public static T DeserializeFromMemory<T>(byte[] data)
		{
			if (data == null)
				return default(T);
			using (var stream = new MemoryStream(data, false))
				return Deserialize<T>(stream);
		}

		private static string Describe(Type declaredType, object instance)
		{
			return instance == null ? declaredType.Name : instance.GetType().Name;
		}

		private static bool IsEngineFailure(Exception e)
		{
			return e is ProtoException || e is InvalidOperationException || e is NotSupportedException || e is EndOfStreamException
				|| e is OverflowException || e is InvalidCastException;
		}
	}

	/// <summary>
	/// Thrown by <see cref="ProtoBufImpl"/> when the protobuf engine cannot write or read an object;
	/// <see cref="OriginalMessage"/> keeps the engine's own message.
	/// </summary>
	public class ProtoBufSerializationException : CmSerializationException
	{
		public ProtoBufSerializationException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public string OriginalMessage
		{
			get { return InnerException.Message; }
		}
	}

	/// <summary>The stored form of a DateTimeOffset: its ticks and its offset in minutes.</summary>
	[ProtoContract]
	internal sealed class DateTimeOffsetSurrogate
	{
		[ProtoMember(1)]
		public long Ticks { get; set; }

		[ProtoMember(2)]
		public short OffsetMinutes { get; set; }

		public static implicit operator DateTimeOffsetSurrogate(DateTimeOffset value)
		{
			return new DateTimeOffsetSurrogate { Ticks = value.Ticks, OffsetMinutes = (short)value.Offset.TotalMinutes };
		}

		public static implicit operator DateTimeOffset(DateTimeOffsetSurrogate value)
		{
			return value == null ? default(DateTimeOffset) : new DateTimeOffset(value.Ticks, TimeSpan.FromMinutes(value.OffsetMinutes));
		}
	}

	/// <summary>The stored form of a Version: its text (e.g. "7.2.10.0").</summary>
	[ProtoContract]
	internal sealed class VersionSurrogate
	{
		[ProtoMember(1)]
		public string Text { get; set; }

		public static implicit operator VersionSurrogate(Version value)
		{
			return value == null ? null : new VersionSurrogate { Text = value.ToString() };
		}

		public static implicit operator Version(VersionSurrogate value)
		{
			return value == null || value.Text == null ? null : new Version(value.Text);
		}
	}
}
