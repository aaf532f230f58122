/*
 * Tests resource identity descriptions and the resource registries. A description is a $-separated
 * list of parts, each ~ with IDs and ranges, # with an exact name or ^ with a regex, read from the
 * resource outward through its parents. ResourceTypeID and ResourceTypeName hold only resources of
 * their own kind, and the ResourceManager singleton is cleared before each test.
 */
using System.Collections.Generic;
using Xunit;
using H = QuaroTec.NOP.UM.ResourceIdentityDescriptionHelper;

namespace QuaroTec.NOP.UM.Tests
{
    public class ResourceTests
    {
        private readonly ResourceManager rm = ResourceManager.GetInstance();

        public ResourceTests()
        {
            rm.ClearResourceType();
        }

        [Fact]
        public void DescriptionsAreBuiltValidatedAndMatched()
        {
            // Each value becomes one part in order; a double has no part form, so the whole result
            // is null.
            Assert.Equal("~5$#doc", H.GetResourceIdentityDescription(5, "doc"));
            Assert.Null(H.GetResourceIdentityDescription(5, 1.5));
            // The IDs come out sorted, with 1, 2, 3 folded into a range while 5 and 6 stay listed
            // one by one.
            Assert.Equal("~1-3,5,6", H.GetResourceIdentityDescriptionID(new List<int> { 6, 1, 2, 3, 5 }));
            Assert.Equal("#doc", H.GetResourceIdentityDescriptionName("doc"));
            Assert.Equal("^d.*", H.GetResourceIdentityDescriptionRegex("d.*"));
            Assert.True(H.VerifySingleResourceIdentityDescription("~5$#doc"));
            Assert.True(H.VerifyMultiResourceIdentityDescription("~1-3,7$^d.*$"));
            Assert.True(H.VerifyResourceIdentityDescription("~2$#doc$#x", "~1-3,7$^d.*$"));
            Assert.False(H.VerifyResourceIdentityDescription("~4$#doc$#x", "~1-3,7$^d.*$"));
        }

        [Fact]
        public void InvalidDescriptionsAreRefused()
        {
            // A single description names one resource, so ranges, regexes and a trailing empty
            // part are refused, as is null.
            Assert.False(H.VerifySingleResourceIdentityDescription("~1-3"));
            Assert.False(H.VerifySingleResourceIdentityDescription("^d.*"));
            Assert.False(H.VerifySingleResourceIdentityDescription("#a$"));
            Assert.False(H.VerifySingleResourceIdentityDescription(null));
            Assert.False(H.VerifyMultiResourceIdentityDescription("~3-"));
            Assert.False(H.VerifyMultiResourceIdentityDescription("~a"));
            Assert.False(H.VerifyMultiResourceIdentityDescription("doc"));
            // Pattern and description must have the same number of parts, and a regex that doesn't
            // parse makes the check return false rather than throw.
            Assert.False(H.VerifyResourceIdentityDescription("~2", "~1$~2"));
            Assert.False(H.VerifyMultiResourceIdentityDescription("~1,"));
            Assert.False(H.VerifyResourceIdentityDescription("#doc", "^["));
            // An invalid description given to a Permission is not kept; the property reads null.
            Assert.Null(new Permission(1, 10, "~3-").ResourceIdentityDescription);
        }

        [Fact]
        public void ResourcesWithParentChains()
        {
            ResourceID p7 = new ResourceID(7, "p7");
            ResourceName doc = new ResourceName(" doc ");
            doc.Parent = p7;
            Assert.Equal("#doc$~7", doc.ResourceIdentityDescription);
            ResourceName sameDoc = new ResourceName("doc");
            sameDoc.Parent = new ResourceID(7, "other");
            // Equals2 treats the two as equal although their parents' names differ, since parent
            // ID 7 agrees; a missing parent makes them differ.
            Assert.True(doc.Equals2(sameDoc));
            Assert.False(doc.Equals2(new ResourceName("doc")));
            Assert.False(new ResourceName(" ").IsValid());
            Assert.False(new ResourceID(1, " ").IsValid());

            ResourceTypeName names = new ResourceTypeName(1, "docs", null);
            Assert.True(names.AddResource(doc));
            Assert.False(names.AddResource(p7));
            // Adding an equal resource replaces the stored one instead of adding a second, and
            // RemoveResource then removes the replacement through the equal doc.
            Assert.True(names.AddResource(sameDoc));
            Assert.Equal(1, names.GetResourceCount());
            Assert.Same(sameDoc, names.GetResourceByIndex(0));
            names.RemoveResource(doc);
            Assert.Equal(0, names.GetResourceCount());

            ResourceTypeID ids = new ResourceTypeID(2, "pages", null);
            ResourceID p3 = new ResourceID(3, "p3");
            p3.Parent = p7;
            Assert.True(ids.AddResource(p3));
            Assert.False(ids.AddResource(doc));
            // The ID list runs from the resource to its parent, 3 then 7, with a null name for
            // each ID part.
            Assert.Same(p3, ids.GetResourceByIDAndNames(new List<int> { 3, 7 }, new List<string> { null, null }));
            Assert.Null(ids.GetResourceByIDAndNames(new List<int> { 3, 8 }, new List<string> { null, null }));
        }

        [Fact]
        public void MixedParentChainIsFound()
        {
            ResourceName readme = new ResourceName("readme");
            readme.Parent = new ResourceID(7, "p7");
            ResourceTypeName doc = new ResourceTypeName(1, "doc", null);
            doc.AddResource(readme);
            // In a mixed chain each level is given by ID or by name, and the other slot holds 0 or
            // null.
            Assert.Same(readme, doc.GetResourceByIDAndNames(new List<int> { 0, 7 }, new List<string> { "readme", null }));
            Assert.Null(doc.GetResourceByIDAndNames(new List<int> { 0, 8 }, new List<string> { "readme", null }));

            ResourceID page = new ResourceID(3, "p3");
            page.Parent = new ResourceName("dir");
            ResourceTypeID pages = new ResourceTypeID(2, "pages", null);
            pages.AddResource(page);
            Assert.Same(page, pages.GetResourceByIDAndNames(new List<int> { 3, 0 }, new List<string> { null, "dir" }));
            Assert.Null(pages.GetResourceByIDAndNames(new List<int> { 3, 5 }, new List<string> { null, "other" }));
        }

        [Fact]
        public void ResourceTypeRegistry()
        {
            ResourceTypeID docs = new ResourceTypeID(10, "Document", null);
            // A type with a blank name is refused; a type whose ID is already present replaces the
            // old type, so the name Document is no longer found.
            Assert.True(rm.AddResourceType(docs));
            Assert.False(rm.AddResourceType(new ResourceTypeName(11, " ", null)));
            ResourceTypeName other = new ResourceTypeName(10, "Other", null);
            Assert.True(rm.AddResourceType(other));
            Assert.Equal(1, rm.GetResourceTypeCount());
            Assert.Same(other, rm.GetResourceTypeByID(10));
            Assert.Same(other, rm.GetResourceTypeByIndex(0));
            Assert.Null(rm.GetResourceTypeByName("Document"));
            rm.RemoveResourceType("Other");
            Assert.Empty(rm.ResourceTypes);
            rm.AddResourceType(docs);
            rm.RemoveResourceType(10);
            Assert.Equal(0, rm.GetResourceTypeCount());
            ResourceTypeName first = new ResourceTypeName(20, "Same", null), second = new ResourceTypeName(21, "Same", null);
            rm.AddResourceType(first);
            rm.AddResourceType(second);
            // Two types share the name Same; removing first by object leaves second, which the
            // name lookup then returns.
            rm.RemoveResourceType(first);
            Assert.Same(second, rm.GetResourceTypeByName("Same"));
        }
    }
}
