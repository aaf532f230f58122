/*
 * Models resources that permissions can point at: an abstract Resource with an optional parent,
 * and two concrete kinds keyed by trimmed name or by integer ID. Each resource builds an identity
 * description string. It puts the matching ResourceIdentityDescriptionHelper prefix in front of
 * its own key, then appends PartSplitChar and the parent's description, so a chain of parents
 * yields one joined string. Equals2 compares resources structurally along that same parent chain
 * rather than by reference.
 */
using System;



namespace QuaroTec.NOP.UM
{
    /// <summary>
    /// Base for resources. Subclasses supply Name and may tighten IsValid, Equals2 and
    /// ResourceIdentityDescription, while still calling the base versions so the parent checks are
    /// kept.
    /// </summary>
    public abstract class Resource
    {
        #region Fields
        string description;
        Resource parent;
        Object tag;
        #endregion

        #region Public abstract properties
        public abstract String Name { get; set; }
        #endregion



        #region Public static functions
        /// <summary>
        /// Builds only the leading part of an identity description, with no parent suffix;
        /// UserGroup.VerifyPermission builds the same form from an ID.
        /// </summary>
        public static String GetResourceIdentityDescriptionID(int id)
        {
            return ResourceIdentityDescriptionHelper.Prefix.ID + id.ToString();
        }

        public static String GetResourceIdentityDescriptionName(String name)
        {
            return ResourceIdentityDescriptionHelper.Prefix.Name + name;
        }

        public static String GetResourceIdentityDescriptionRegex(String regex)
        {
            return ResourceIdentityDescriptionHelper.Prefix.Regex + regex;
        }
        #endregion



        #region Public constructor functions
        protected Resource()
        {
        }

        protected Resource(String description)
        {
            Description = description;
        }
        #endregion

        #region Public common properties
        /**
         * 资源的描述，默认值为null。
         */
        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        /**
         * 父资源。默认值为null，表示没有父资源。
         */
        public Resource Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        /**
         * 用于其他用途的数据，默认为null。
         */
        public Object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }
        #endregion



        #region Public virtual functions
        /**
         * 检查各字段是否合法，对象是否满足构造的需要。
         * 在组的创建/改动/删除这些操作时，只有对象是合法的，才可以继续进行。
         */
        public virtual bool IsValid()
        {
            return true;
        }

        /**
         * 本对象是否等同于指定的对象。不一定用到this.Equals；
         * 比较主要根据本对象的父对象是否等同；但对于某些对象，比较还应根据自己的一些特有属性。
         */
        public virtual bool Equals2(Resource resource)
        {
            // Two parentless resources match here. If both have parents, the comparison recurses
            // up both chains, so the chains must match in depth and in each level's own key. One
            // parent set and the other null gives false.
            return (parent == null && resource.parent == null) || (parent != null && resource.parent != null
                && parent.Equals2(resource.parent));
        }

        public virtual String ResourceIdentityDescription
        {
            get
            {
                // Yields null at the root, and string concatenation in the subclasses turns that
                // null into nothing. For a ResourceName "a" whose parent is ResourceID 3 with no
                // parent, the result is Prefix.Name + "a" + PartSplitChar + Prefix.ID + "3".
                return this.parent == null ? null : ResourceIdentityDescriptionHelper.PartSplitChar + this.parent.ResourceIdentityDescription;
            }
        }
        #endregion


        #region Overrides
        public override string ToString()
        {
            // With Name "x" and description "y" this gives "x(y)"; with no name it falls back to
            // the description alone, which may be null.
            return Name == null ? description : Name + (description == null ? "" : "(" + description + ")");
        }
        #endregion
    }

    public class ResourceName : Resource
    {
        #region Fields
        string name;
        #endregion
        #region Public constructor functions
        public ResourceName()
            : base()
        {
        }

        public ResourceName(String name)
        {
            Name = name;
        }

        public ResourceName(String name, String description)
            : base(description)
        {
            Name = name;
        }
        #endregion

        #region Public overridden properties
        /**
        * 资源名，默认值为null。
        */
        public override String Name
        {
            get { return name; }
            // Trims the input and stores null for null or blank input, so "  ab " becomes "ab" and
            // "   " becomes null; IsValid then only needs a null check.
            set { name = value == null ? null : value.Trim().Length > 0 ? value.Trim() : null; }
        }
        #endregion



        #region Public overridden functions
        public override bool IsValid()
        {
            return Name != null && base.IsValid();
        }

        public override bool Equals2(Resource resource)
        {
            // Matches only another ResourceName with the same trimmed name, compared by string
            // value, and an equal parent chain.
            return resource != null && resource is ResourceName && ((ResourceName)resource).name == this.name && base.Equals2(resource);
        }
        #endregion

        public override String ResourceIdentityDescription
        {
            get
            {
                return Resource.GetResourceIdentityDescriptionName(name) + base.ResourceIdentityDescription;
            }
        }
    }

    public class ResourceID : Resource
    {
        #region Fields
        int id;
        String name;
        #endregion
        #region Public constructor functions
        public ResourceID()
            : base()
        {
        }

        public ResourceID(int id, String name)
        {
            this.ID = id;
            this.Name = name;
        }

        public ResourceID(int id, String name, String description)
            : base(description)
        {
            this.ID = id;
            this.Name = name;
        }
        #endregion

        #region Public properties
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        #endregion

        #region Public overridden properties
        /**
         * @return 资源名，默认值为null。
         */
        public override String Name
        {
            get { return name; }
            // Unlike ResourceName, the name is stored as given, untrimmed; IsValid does the blank
            // check instead.
            set { name = value; }
        }
        #endregion



        #region Public overridden functions
        public override bool IsValid()
        {
            return name != null && name.Trim().Length > 0 && base.IsValid();
        }

        public override bool Equals2(Resource resource)
        {
            // Compares only the ID and the parent chain; the name plays no part, so two
            // ResourceIDs with ID 5 but different names are equal here.
            return resource != null && resource is ResourceID && ((ResourceID)resource).id == this.id && base.Equals2(resource);
        }
        #endregion

        public override String ResourceIdentityDescription
        {
            get
            {
                return Resource.GetResourceIdentityDescriptionID(id) + base.ResourceIdentityDescription;
            }
        }
    }
}
