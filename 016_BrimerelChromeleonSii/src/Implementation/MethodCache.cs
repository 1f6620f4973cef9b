using Mivotor.Common.Serialization;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Utilities;
using Brimerel.Chromeleon.Sii.Interfaces;
using Brimerel.Chromeleon.Sii.Properties;
using Brimerel.Chromeleon.Sii.Utilities;

namespace Brimerel.Chromeleon.Sii.Implementation
{
	/// <summary>
	/// This is a cache for methods
	/// it is used to remember methods previously added
	/// this is necessary for some instruments that exhibit a different behavior depending on whether a method was already added or not
	/// </summary>
	internal class MethodCache
	{
		/// <summary>
		/// Used only for warnings about method names the SDK rejects.
		/// </summary>
		private static readonly ILog s_Logger = LogManager.GetLogger(typeof(MethodCache));
		private readonly ICmSdkProxy m_CmSdk;
		private readonly IInstrument m_SdkInstrument;

		/// <summary>
		/// dictionary containing method names and method sha1 hashes
		/// </summary>
		private readonly Dictionary<string, MethodCacheItem> m_MethodNameDict = new Dictionary<string, MethodCacheItem>();

		/// <summary>
		/// Shared hasher instance, so hashing is not safe to run from several threads at once.
		/// </summary>
		private readonly SHA1CryptoServiceProvider m_Sha1 = new SHA1CryptoServiceProvider();

		/// <summary>
		/// Parses the method XML into an SDK instrument method, names it and returns its
		/// serialized, compressed bytes through methodBytes.
		/// </summary>
		internal delegate IInstrumentMethod InstrumentMethodBytesFromStringDelegate(string methodName, string methodContent, out byte[] methodBytes);

		private readonly InstrumentMethodBytesFromStringDelegate m_InstrumentMethodBytesFromString;

		/// <summary>
		/// Constructor
		/// </summary>
		internal MethodCache(ICmSdkProxy sdkProxy, IInstrument sdkInstrument)
		{
			m_CmSdk = sdkProxy;
			m_SdkInstrument = sdkInstrument;
			// Production path: parse and register through the SDK proxy; the second constructor
			// lets tests inject this step.
			m_InstrumentMethodBytesFromString = InstrumentMethodBytesFromString;
		}

		internal MethodCache(ICmSdkProxy sdkProxy, IInstrument sdkInstrument, InstrumentMethodBytesFromStringDelegate instrumentMethodBytesFromString)
		{
			// do not use this constructor unless for testing!
			m_CmSdk = sdkProxy;
			m_SdkInstrument = sdkInstrument;
			m_InstrumentMethodBytesFromString = instrumentMethodBytesFromString;
		}

		/// <summary>
		/// Adds a method to a method cache and returns a MethodCacheItem with the correct data
		/// </summary>
		/// <param name="reader">XMLreader containing the method, preset to the root node</param>
		/// <param name="methodName">name of the method</param>
		public MethodCacheItem Add(XmlReader reader, string methodName)
		{
			// The cache takes ownership of the reader and disposes it on every path, including the
			// cached one.
			using (reader)
			{
				var strMethod = string.Empty;
				var hash = string.Empty;

				if (string.IsNullOrEmpty(methodName))
				{
					// With no name given, the content hash becomes the key, so identical unnamed
					// methods share one cache entry.
					GetMethodStringAndHash(reader, out strMethod, out hash);

					methodName = hash;
				}

				MethodCacheItem methodCacheItem;
				// Keys are lower-cased invariantly, so "Gradient" and "GRADIENT" hit the same
				// entry; the name kept in the item keeps its original case.
				if (!m_MethodNameDict.ContainsKey(methodName.ToLowerInvariant()))
				{
					// Create and register a new instrument method object
					if (string.IsNullOrEmpty(hash))
					{
						// The reader is only consumed when the hash was not computed above, since
						// ReadOuterXml moves past the element and cannot be read twice.
						GetMethodStringAndHash(reader, out strMethod, out hash);
					}

					byte[] methodBytes;
					var instrumentMethod = m_InstrumentMethodBytesFromString(methodName, strMethod, out methodBytes);  // Register IM Name with Cm SDK

					// The SDK may have replaced the name with a GUID, so both the requested name
					// and the SDK name are stored.
					methodCacheItem = new MethodCacheItem(methodName,
														  instrumentMethod.Name,
														  hash,
														  methodBytes,
														  GetMethodProperties(instrumentMethod),
														  GetIncompatibleMethodSteps(instrumentMethod));
					// The SDK object is only needed to derive bytes, properties and steps; it is
					// deleted and disposed once the item holds them.
					instrumentMethod.Delete();
					instrumentMethod.Dispose();

					m_MethodNameDict[methodName.ToLowerInvariant()] = methodCacheItem;
				}
				else
				{
					// Retrieve the cached instrument method definition for the given method name
					methodCacheItem = m_MethodNameDict[methodName.ToLowerInvariant()];
				}

				return methodCacheItem;
			}
		}

		/// <summary>
		/// Replaces a method in a method cache and returns a MethodCacheItem with the correct data
		/// </summary>
		/// <param name="methodReader">XMLreader containing the method, preset to the root node</param>
		/// <param name="methodName">name of the method</param>
		public MethodCacheItem Replace(XmlReader methodReader, string methodName)
		{
			// If the _method already exists in the cache, go and check the content against the cached definitions
			MethodCacheItem methodCacheItem;
			// A name not yet cached falls through to Add, so Replace also works as an insert.
			if (m_MethodNameDict.ContainsKey(methodName.ToLowerInvariant()))
			{
				methodCacheItem = m_MethodNameDict[methodName.ToLowerInvariant()];
				string strMethod, hash;
				GetMethodStringAndHash(methodReader, out strMethod, out hash);

				// If they are different then replace the cache definition
				if (!methodCacheItem.MethodHash.Equals(hash, StringComparison.InvariantCulture))
				{
					byte[] methodBytes;
					var instMethod = m_InstrumentMethodBytesFromString(methodName, strMethod, out methodBytes);  // Register IM Name with Cm SDK

					// Keeps the SDK name stable across replacements, also overriding a GUID
					// generated earlier.
					instMethod.Name = methodCacheItem.SdkMethodName; // Replace name with cached name
					methodBytes = CmDataWriter.SerializeObjectToCompressedData(instMethod.GetAdaptee());
					methodCacheItem.UpdateMethod(hash,
												 methodBytes,
												 GetMethodProperties(instMethod),
												 GetIncompatibleMethodSteps(instMethod));
					instMethod.Delete();
					instMethod.Dispose();
				}
			}
			else
			{
				methodCacheItem = Add(methodReader, methodName);
			}

			return methodCacheItem;
		}

		/// <summary>
		/// Gets an existing method cache item for the given method name
		/// </summary>
		public MethodCacheItem GetMethodCacheItem(string methodName)
		{
			// Explicit check because ToLowerInvariant on null would throw a less helpful
			// NullReferenceException.
			if (methodName == null)
			{
				throw new ArgumentNullException("methodName");
			}

			if (!m_MethodNameDict.ContainsKey(methodName.ToLowerInvariant()))
        	{
        		// An unknown name is reported as a control error rather than returning null.
        		throw new SiiControlException(string.Format(Resource.ERR_MethodNotFound, methodName));
        	}
        	
            var methodCacheItem = m_MethodNameDict[methodName.ToLowerInvariant()];
		    return methodCacheItem;
		}

		/// <summary>
		/// Checks, if a method with the given name is present in the cache
		/// </summary>
		/// <param name="methodName">Name of the method</param>
		/// <returns>True, if the method is present, false otherwise</returns>
		public bool MethodExistsByName(string methodName)
		{
			// A null name throws NullReferenceException here, unlike GetMethodCacheItem.
			return m_MethodNameDict.ContainsKey(methodName.ToLowerInvariant());
		}

		/// <summary>
		/// Clear method cache
		/// </summary>
		public void Clear()
		{
			m_MethodNameDict.Clear();
		}

		/// <summary>
		/// compute sha1
		/// </summary>
		/// <param name="strMethod">string containing the method</param>
		/// <returns>sha1 hash</returns>
		private string GetHash(string strMethod)
		{
			//convert string to memory stream
			var stringBuilder = new StringBuilder();

			// UTF-8 bytes of the outer XML, so any whitespace or attribute order change yields a
			// different hash.
			var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(strMethod));
			var r = m_Sha1.ComputeHash(memoryStream);

			//convert result to hex string (standard for sha1)
			foreach (var t in r)
			{
				// Lower-case hex, two digits per byte: 20 SHA-1 bytes give a 40-character string.
				stringBuilder.Append(t.ToString("x2"));
			}
			return stringBuilder.ToString();
		}

		private void GetMethodStringAndHash(XmlReader reader, out string strMethod, out string hash)
		{
			// Read the method string from the client and compute its hash
			reader.MoveToContent();
			// Reads the whole root element including its tags and advances the reader past it.
			strMethod = reader.ReadOuterXml();
			
			hash = GetHash(strMethod);
		}

		private void SetCmInstrumentMethodName(IInstrumentMethod method, string proposedName)
		{
			try
			{
				// The SDK setter throws ArgumentException for names it does not accept.
				method.Name = proposedName;
			}
			catch (ArgumentException)
			{
				// Name does not comply with CM naming conventions, e.g. starts with digit.
				// Use default generated name instead.

				method.Name = Guid.NewGuid().ToString();
				s_Logger.WarnFormat("The method name '{0}' does not comply with Chromeleon naming conventions. Using '{1}' instead.", proposedName, method.Name);
			}
		}

		/// <summary>
		/// Computes and returns the corresponding method properties.
		/// </summary>
		/// <param name="instMethod">Instrument method</param>
		/// <returns>Method properties.</returns>
		private ISiiMethodProperties GetMethodProperties(IInstrumentMethod instMethod)
		{
			// Stays null when the method or its script is missing; callers receive a null
			// properties object.
			ISiiMethodProperties result = null;

			if (instMethod != null && instMethod.Script != null)
			{
				s_Logger.InfoFormat("Injection:GetMethodProperties for {0}", instMethod.Url);
				result = Parser.GetMethodProperties(
					instMethod.Script.Stages,
					m_SdkInstrument.RootSymbol);
			}
			else
			{
				s_Logger.Error(String.Format("Get GetMethodProperties failed: method is empty"));
				if (instMethod == null)
					s_Logger.Error(String.Format("Get GetMethodProperties failed: instMethod == null"));
				else if (instMethod.Script == null)
					s_Logger.Error(String.Format("Get GetMethodProperties failed: instMethod.Script == null"));
			}

			return result;

		}

		/// <summary>
		/// Computes and returns method steps that are not compatible with the CM and thus not executed
		/// </summary>
		/// <param name="instMethod">Instrument method</param>
		/// <returns>list of the incompatible method steps</returns>
		private List<IStep> GetIncompatibleMethodSteps(IInstrumentMethod instMethod)
		{
			// Stays null, not empty, when the method or its script is missing.
			List<IStep> methodSteps = null;

			if (instMethod != null && instMethod.Script != null)
			{
				s_Logger.InfoFormat(
					"Injection:GetIncompatibleMethodSteps for {0}",
					instMethod.Url);

				methodSteps = Parser.GetIncompatibleMethodSteps(
					instMethod.Script.Stages,
					m_SdkInstrument.RootSymbol);
			}
			else
			{
				s_Logger.Error(
					String.Format(
						"Get GetIncompatibleMethodLines failed: method is empty"));

				if (instMethod == null)
				{
					s_Logger.Error(
						"Get GetIncompatibleMethodLines failed: instMethod == null");
				}
				else if (instMethod.Script == null)
				{
					s_Logger.Error(
						"Get GetIncompatibleMethodLines failed: instMethod.Script == null");
				}
			}

			return methodSteps;
		}

		private IInstrumentMethod InstrumentMethodBytesFromString(string methodName, string strMethod, out byte[] methodBytes)
		{
			var stringReader = new StringReader(strMethod);
			// Method content must be well-formed XML the SDK factory can read; parse errors
			// propagate to Add or Replace.
			var instMethod = m_CmSdk.GetItemFactory().ReadInstrumentMethodFrom(new XmlTextReader(stringReader));
			SetCmInstrumentMethodName(instMethod, methodName);

			// Serialized after naming, so the stored bytes carry the final SDK name.
			methodBytes = CmDataWriter.SerializeObjectToCompressedData(instMethod.GetAdaptee());
			return instMethod;
		}
	}
}
