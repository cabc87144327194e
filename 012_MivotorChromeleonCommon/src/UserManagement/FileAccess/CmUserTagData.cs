/*
 * Carries tag data keyed by TagCategoryId for protobuf-net: a list of wanted categories, tags per
 * category, and lists of strings per category under DeleteTags. WantTags and DeleteTags simply
 * pass through and may be null. Tags is created on demand and copied on set. GetTagsOfCategory
 * reads without changing state. The AddTag and AddTags overloads create a category's Tags entry
 * when it is missing. The dictionary overload feeds the Tags overload, which passes AllTags on.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
  using Data;

  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class CmUserTagData
  {
    [ProtoMember(1, OverwriteList = true)]
    private List<TagCategoryId> m_WantTags;

    [ProtoMember(2, OverwriteList = true)]
    private Dictionary<TagCategoryId, Tags> m_Tags;

    [ProtoMember(3, OverwriteList = true)]
    private Dictionary<TagCategoryId, List<string>> m_DeleteTags;

    public CmUserTagData()
    {
    }

    /// <summary>
    /// This is not created on demand, so callers must expect null.
    /// </summary>
    public List<TagCategoryId> WantTags
    {
      get
      {
        return m_WantTags;
      }

      set
      {
        m_WantTags = value;
      }
    }

    public IDictionary<TagCategoryId, Tags> Tags
    {
      get
      {
        if (m_Tags == null)
        {
          m_Tags = new Dictionary<TagCategoryId, Tags>();
        }
        return m_Tags;
      }

      set
      {
        if (value == null)
        {
          m_Tags = null;
          return;
        }

        m_Tags = new Dictionary<TagCategoryId, Tags>(value);
      }
    }

    /// <summary>
    /// Like WantTags, this has no on-demand creation and may be null.
    /// </summary>
    public Dictionary<TagCategoryId, List<string>> DeleteTags
    {
      get
      {
        return m_DeleteTags;
      }

      set
      {
        m_DeleteTags = value;
      }
    }

    /// <summary>
    /// A missing or null entry yields the tags of a new, empty Tags object, and nothing is stored.
    /// </summary>
    public IEnumerable<Tag> GetTagsOfCategory(TagCategoryId category)
    {
      if (category == null)
      {
        throw new ArgumentNullException("category");
      }

      Tags tags = null;
      if (m_Tags != null)
      {
        m_Tags.TryGetValue(category, out tags);
      }

      if (tags == null)
      {
        tags = new Tags();
      }

      return tags.AllTags;
    }

    /// <summary>
    /// The category is checked before the tag, so a null category throws even when the tag is null,
    /// while a null tag alone is ignored.
    /// </summary>
    public void AddTag(TagCategoryId category, Tag tag)
    {
      if (category == null)
      {
        throw new ArgumentNullException("category");
      }

      if (tag == null)
      {
        return;
      }

      if (m_Tags == null)
      {
        m_Tags = new Dictionary<TagCategoryId, Tags>();
      }

      Tags tags;
      m_Tags.TryGetValue(category, out tags);

      // A missing category, or one mapped to null, gets a new Tags object stored before the tag is
      // added.
      if (tags == null)
      {
        tags = new Tags();
        m_Tags[category] = tags;
      }

      tags.Add(tag);
    }

    public void AddTags(TagCategoryId category, IEnumerable<Tag> tags)
    {
      if (category == null)
      {
        throw new ArgumentNullException("category");
      }

      if (tags == null)
      {
        return;
      }

      if (m_Tags == null)
      {
        m_Tags = new Dictionary<TagCategoryId, Tags>();
      }

      Tags tagsCrrent;
      m_Tags.TryGetValue(category, out tagsCrrent);

      if (tagsCrrent == null)
      {
        tagsCrrent = new Tags();
        m_Tags[category] = tagsCrrent;
      }

      tagsCrrent.Add(tags);
    }

    public void AddTags(TagCategoryId category, Tags tags)
    {
      if (category == null)
      {
        throw new ArgumentNullException("category");
      }

      // A null Tags value is skipped, so the dictionary overload adds no entry for that category.
      if (tags == null)
      {
        return;
      }

      AddTags(category, tags.AllTags);
    }

    public void AddTags(IDictionary<TagCategoryId, Tags> tagsDict)
    {
      if (tagsDict == null)
      {
        return;
      }

      // The dictionary is created even when tagsDict is empty.
      if (m_Tags == null)
      {
        m_Tags = new Dictionary<TagCategoryId, Tags>();
      }

      foreach (var kvp in tagsDict)
      {
        AddTags(kvp.Key, kvp.Value);
      }
    }
  }
}
