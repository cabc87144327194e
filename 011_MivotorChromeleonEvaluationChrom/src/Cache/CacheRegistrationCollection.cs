/*
 * Keeps a two-way map between registered chromatograms and a key built from the associated
 * injection's id and the chromatogram's local id, so at most one chromatogram is held per key. Add
 * replaces any earlier chromatogram that has the same key. Remove and Clear update both
 * dictionaries together, so each one mirrors the other. Count and Chromatograms read from the
 * chromatogram-to-key side.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache {
  internal class CacheRegistrationCollection {
    private readonly Dictionary<RegistrationKey, ICacheableChromatogram> m_KeyToChromatogram
      = new Dictionary<RegistrationKey, ICacheableChromatogram>();

    private readonly Dictionary<ICacheableChromatogram, RegistrationKey> m_ChromatogramToKey
      = new Dictionary<ICacheableChromatogram, RegistrationKey>();

    public IEnumerable<ICacheableChromatogram> Chromatograms {
      get {
        return m_ChromatogramToKey.Keys;
      }
    }

    public int Count {
      get {
        return m_ChromatogramToKey.Count;
      }
    }

    /// <summary>
    /// Returns false for null or for an instance that is already registered. If a different
    /// instance has the same key, its reverse entry is dropped and the forward entry is
    /// overwritten. For example, two objects with the same injection and local id leave only the
    /// later one registered.
    /// </summary>
    public bool Add(ICacheableChromatogram chromatogram) {
      if (chromatogram == null) {
        return false;
      }

      if (m_ChromatogramToKey.ContainsKey(chromatogram)) {
        return false;
      }

      var key = new RegistrationKey(chromatogram);
      ICacheableChromatogram old;
      if (m_KeyToChromatogram.TryGetValue(key, out old)) {
        m_ChromatogramToKey.Remove(old);
      }

      m_KeyToChromatogram[key] = chromatogram;
      m_ChromatogramToKey[chromatogram] = key;
      return true;
    }

    /// <summary>
    /// Uses the key stored at Add time instead of building a new one, so removal does not depend on
    /// the chromatogram's current injection or local id.
    /// </summary>
    public bool Remove(ICacheableChromatogram chromatogram) {
      if (chromatogram == null) {
        return false;
      }

      RegistrationKey key;
      if (m_ChromatogramToKey.TryGetValue(chromatogram, out key)) {
        m_ChromatogramToKey.Remove(chromatogram);
        m_KeyToChromatogram.Remove(key);
        return true;
      }

      return false;
    }

    public bool Contains(ICacheableChromatogram chromatogram) {
      return chromatogram != null && m_ChromatogramToKey.ContainsKey(chromatogram);
    }

    internal void Clear() {
      m_ChromatogramToKey.Clear();
      m_KeyToChromatogram.Clear();
    }

    /// <summary>
    /// Key with value equality: two keys are equal when both the injection Guid and the local id
    /// match. A chromatogram without an injection gets Guid.Empty, so all such chromatograms differ
    /// only by local id.
    /// </summary>
    internal sealed class RegistrationKey {
      private readonly Guid m_AssociatedInjectionGuid;
      private readonly BlobDictionaryKey m_LocalId;

      public RegistrationKey(ICacheableChromatogram cacheableChromatogram) {
        if (cacheableChromatogram == null) {
          throw new ArgumentNullException("cacheableChromatogram");
        }

        var associatedInjection = cacheableChromatogram.AssociatedInjection;
        m_AssociatedInjectionGuid = (associatedInjection != null)
                                      ? associatedInjection.Id
                                      : Guid.Empty;
        m_LocalId = cacheableChromatogram.LocalId;
      }

      /// <summary>
      /// XOR of the two field hashes. Keys that are equal have equal fields, so they hash alike, as
      /// Dictionary requires.
      /// </summary>
      public override int GetHashCode() {
        return m_AssociatedInjectionGuid.GetHashCode() ^ m_LocalId.GetHashCode();
      }

      public override bool Equals(object obj) {
        var other = obj as RegistrationKey;
        return other != null
               && other.m_AssociatedInjectionGuid.Equals(m_AssociatedInjectionGuid)
               && other.m_LocalId.Equals(m_LocalId);
      }

      public static bool operator==(RegistrationKey a, RegistrationKey b) {
        return Equals(a, b);
      }

      public static bool operator!=(RegistrationKey a, RegistrationKey b) {
        return !Equals(a, b);
      }
    }
  }
}
