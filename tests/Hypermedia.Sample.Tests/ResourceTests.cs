/*
 * Tests resource classes that derive lists and captions from raw fields. It covers category sorts,
 * categories and banners parsed from JSON strings, user meta parsing, hiding of related files,
 * download captions that change when a saved file exists, and reading back the offline product
 * list. Each resource is built with an object initializer and its derived members are read
 * afterwards. User meta is parsed when metaList is read, since constructing the broken user does
 * not throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hypermedia.Sample.Data;
using Hypermedia.Sample.Resources;
using Xunit;

namespace Hypermedia.Sample.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void CategoryListsComeFromItsJson()
        {
            // meta_string holds both a sorts object and a cats object with string keys;
            // banners_string is a JSON array whose items each expose an id.
            var category = new CategoryResource
            {
                meta_string = "{\"sorts\":{\"newest\":\"Newest\",\"cheap\":\"Cheapest\"},\"cats\":{\"7\":\"Poetry\"}}",
                banners_string = "[{\"id\":\"1\"},{\"id\":\"2\"}]",
            };

            Assert.Equal("Newest", category.sortsList["newest"]);
            Assert.Equal(2, category.sortsList.Count);
            Assert.Equal("Poetry", category.catsList["7"]);
            Assert.Equal(new[] { "1", "2" }, category.bannersList.Select(b => b.id));
        }

        [Fact]
        public void CategoryListsAreEmptyForMissingOrMalformedJson()
        {
            // Both strings are cut off mid-token, and every category list is expected to come back
            // empty rather than throw.
            var malformed = new CategoryResource { meta_string = "{sorts", banners_string = "[{" };
            // This is valid JSON with no cats key, so catsList must be empty.
            var missingKey = new CategoryResource { meta_string = "{\"sorts\":{\"a\":\"b\"}}" };
            // Nothing is assigned to either string field.
            var none = new CategoryResource();

            Assert.Empty(malformed.sortsList);
            Assert.Empty(malformed.catsList);
            Assert.Empty(malformed.bannersList);
            Assert.Empty(missingKey.catsList);
            Assert.Empty(none.sortsList);
            Assert.Empty(none.bannersList);
        }

        [Fact]
        public void UserMetaListParsesAndThrowsOnMalformedJson()
        {
            var user = new UserResource { meta_string = "{\"city\":\"Tabriz\"}" };
            var broken = new UserResource { meta_string = "{city" };

            Assert.Equal("Tabriz", user.metaList["city"]);
            Assert.Empty(new UserResource().metaList);
            // Unlike CategoryResource, malformed user meta is expected to raise an exception when
            // metaList is read.
            Assert.ThrowsAny<Exception>(() => broken.metaList);
        }

        [Fact]
        public void RelatedFilesAreHiddenFromTheVisibleList()
        {
            // File 2 points at file 1 through related_file_id and is expected to be hidden. File 3
            // has an empty related_file_id and stays visible, as does file 1, which has none set.
            var product = new ProductResource
            {
                files = new List<FileResource>
                {
                    new FileResource { id = "1" },
                    new FileResource { id = "2", related_file_id = "1" },
                    new FileResource { id = "3", related_file_id = "" },
                },
            };

            // The visible list keeps the remaining files in their original order.
            Assert.Equal(new[] { "1", "3" }, product.getVisibleFiles().Select(f => f.id));
        }

        [Fact]
        public void DownloadCaptionTellsWhetherTheFileIsHere()
        {
            // A fresh GUID as the id keeps the saved file name from colliding with other files in
            // the Data folder.
            string id = Guid.NewGuid().ToString("N");
            var pdf = new FileResource { id = id, original_extension = "pdf" };
            var mp3 = new FileResource { id = id, original_extension = "mp3" };
            var other = new FileResource { id = id, original_extension = "doc" };

            // Before any file exists, pdf, mp3 and every other extension each get a different
            // caption.
            Assert.Equal("دریافت و مشاهده", pdf.downloadCaption);
            Assert.Equal("دریافت و گوش دادن", mp3.downloadCaption);
            Assert.Equal("دریاف فایل", other.downloadCaption);

            // The client saves downloads as Data\<id>.<extension>, relative to the working folder.
            Directory.CreateDirectory("Data");
            // Only the pdf is written. The mp3 shares the id but has a different extension, so its
            // caption must stay unchanged.
            string saved = "Data\\" + id + ".pdf";
            System.IO.File.WriteAllText(saved, "");
            try
            {
                Assert.Equal("مشاهده", pdf.downloadCaption);
                Assert.Equal("دریافت و گوش دادن", mp3.downloadCaption);
            }
            finally
            {
                // The file is deleted in finally so that a failed assertion does not leave it
                // behind to affect later runs.
                System.IO.File.Delete(saved);
            }
        }

        [Fact]
        public void OfflineProductListIsReadBack()
        {
            string products = "[{\"id\":\"12\",\"name\":\"کتاب\"}]";

            // WriteOflineRegistery is expected to return true, and ReadOflineRegistery must return
            // exactly the string that was written.
            Assert.True(User.WriteOflineRegistery(products));
            Assert.Equal(products, User.ReadOflineRegistery());
        }
    }
}
