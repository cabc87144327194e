/*
 * Keeps one T instance of settings that can be loaded from and saved to a registry key under
 * HKEY_LOCAL_MACHINE, or read from and written to a file through MethodUtility. Subclasses supply
 * the registry subkey name and the per-value registry reading and writing by overriding the
 * protected virtual methods. Failures are logged and swallowed rather than thrown.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace Brimerel.TriPlusII.Utilities
{
  public class ConfigurationManager<T> where T : class, ICloneable, new()
  {
    protected T m_dataInfo = new T();

    public ConfigurationManager(bool load)
    {
      if (load)
        Load();
    }

    public T DataInfo
    {
      // Callers get a clone, so editing it does not change the held settings until it is passed
      // back through the setter or Save.
      get { return m_dataInfo.Clone() as T; }
      set { m_dataInfo = value; }
    }

    ///Registry is right place to store sample dataInfo
    public void Load()
    {
      try
      {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SettingsKey()))
        {
          // A missing subkey leaves the current settings unchanged.
          if (key != null)
            Load(key);
        }
      }
      catch (Exception e)
      {
        LogUtility.LogError(this.ToString(), e);
      }
    }

    public void Save(T dataInfo)
    {
      try
      {
        // The held settings are replaced before the registry write, so they keep the new value
        // even if that write fails.
        m_dataInfo = dataInfo;
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SettingsKey()))
        {
          Save(key);
        }
      }
      catch (Exception e)
      {
        LogUtility.LogError(this.ToString(), e);
      }
    }

    //Load configuration from special file
    public bool Load(string fileName)
    {
      try
      {
        // An empty name or a missing file still returns true and keeps the current settings.
        if (!String.IsNullOrEmpty(fileName) && File.Exists(fileName))
        {
          using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
          {
            m_dataInfo = MethodUtility.Read<T>(fileStream);
          }
          // A null result from the reader is replaced by a fresh default T.
          if (m_dataInfo == default(T))
            m_dataInfo = new T();
        }
      }
      catch (Exception e)
      {
        LogUtility.LogError(e);
        return false;
      }
      return true;
    }

    //Save configuration to special file
    public bool Save(T dataInfo, string fileName)
    {
      try
      {
        if (!String.IsNullOrEmpty(fileName))
        {
          // Unlike Save(T), this overload does not change the held settings; FileMode.Create
          // overwrites any existing file.
          using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
          {
            MethodUtility.Write<T>(dataInfo, fileStream);
          }
        }
      }
      catch (Exception e)
      {
        LogUtility.LogError(e);
        return false;
      }
      return true;
    }

    //Send configuration to instrument (Virtual Method)
    public virtual bool SendConfigToInstrument()
    {
      return true;
    }

    //Get configuration from instrument (Virtual Method)
    public virtual bool GetConfigFromInstrument()
    {
      return true;
    }

    protected virtual void Load(RegistryKey key)
    {
    }
    protected virtual void Save(RegistryKey key)
    {
    }
    protected virtual String SettingsKey()
    {
      return "Unknown";
    }
  }
}
