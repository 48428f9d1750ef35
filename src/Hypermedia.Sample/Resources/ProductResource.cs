/*
 * A product with its related categories, types, images, people, files and scores, plus
 * ProductList, which wraps a list of them. getVisibleFiles narrows files to the entries that do
 * not point at another file through related_file_id.
 */
using System.Collections.Generic;
using Hypermedia.Sample.Resources;

namespace Hypermedia.Sample.Resources
{
    public class ProductResource : Data.Product
    {
        public ProductResource()
        {
        }

		public CategoryResource OwnerCategory { get; set; }
		public string OwnerCategoryId { get; set; }
        public IReadOnlyList<TypeResource> Types { get; set; }
        public IReadOnlyList<CategoryResource> categories { get; set; }
        public IReadOnlyList<ImageResource> images { get; set; }

        public IReadOnlyList<UserResource> authors { get; set; }
        public IReadOnlyList<UserResource> translators { get; set; }
        public UserResource publisher { get; set; }
        public IReadOnlyList<FileResource> files { get; set; }
        public IReadOnlyList<ScoreResource> scores { get; set; }

        /// <summary>
        /// Keeps files whose related_file_id is null or empty, in their original order, and expects
        /// files to be set. Example: related ids null, "" and "12" return the first two.
        /// </summary>
        public List<FileResource> getVisibleFiles()
        {
            List<FileResource> temp = new List<FileResource>();
            foreach (FileResource item in this.files)
            {
                if (item.related_file_id == null)
                {
                    temp.Add(item);
                }
                else if (item.related_file_id.Length == 0)
                {
                    temp.Add(item);
                }
            }
            return temp;
        }
    }

    public class ProductList
    {
        public List<ProductResource> Products;
        public ProductList()
        {

        }
    } 

}
