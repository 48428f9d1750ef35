/*
 * Fetches the whole category tree from the API and draws it into either a WPF or a Windows Forms
 * tree view. Each GetAllCategoriesAsync overload awaits fetchAllCategoriesAsync, adds one expanded
 * root node with a fixed caption, then hands that root to the matching buildTreeView overload,
 * which walks child categories recursively. Every node shows the category name and keeps the
 * category id in its Tag.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Windows.Controls;
using System.Windows;
using Hypermedia.Sample.Resources;

using System.Web.Script.Serialization;

namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// Represents the category resource in this resource-oriented sample application.
    /// </summary>
	public class Category : Entity
	{
		private readonly HttpClient _httpClient;

		public Category()
        {
			_httpClient = new HttpClient
            {
                BaseAddress = new Uri(Base.Baseurl)
            };
		}

		public string name {get; set;}
		public string slug {get; set;}

    	public string banners_string {get;set;}
    	public string meta_string {get;set;}

        /// <summary>
        /// Exceptions are swallowed. An error while fetching leaves the tree untouched, while one
        /// during building keeps the nodes already added.
        /// </summary>
        public async void GetAllCategoriesAsync(System.Windows.Controls.TreeView treeView1, CancellationToken cancellationToken = default)
        {
			try{

		        List<CategoryResource> cats = await fetchAllCategoriesAsync();

				 TreeViewItem dads = new TreeViewItem();
		         dads.Header ="لیست محصولات";
		         dads.IsExpanded = true;

		         treeView1.Items.Add (dads);
		         buildTreeView(dads, cats);

			}
			catch(Exception){

			}
        }


        public async void GetAllCategoriesAsync(System.Windows.Forms.TreeView treeView1, CancellationToken cancellationToken = default)
        {
			try{
		        List<CategoryResource> cats = await fetchAllCategoriesAsync();

		        System.Windows.Forms.TreeNode dads = new System.Windows.Forms.TreeNode("لیست محصولات");
		        treeView1.Nodes.Add (dads);
		        buildTreeView(dads, cats);
		        dads.Expand();
			}
			catch(Exception){

			}
        }

        /// <summary>
        /// Asks for products, children and files alongside each category, then deserializes the
        /// body as a JSON array of CategoryResource, whose nested children drive the recursion.
        /// </summary>
        private static async System.Threading.Tasks.Task<List<CategoryResource>> fetchAllCategoriesAsync()
        {
	        string url = Data.Base.Baseurl+"v1/all_categories?include=products,children,files";
	        HttpClient client = new HttpClient();
	       	var response = await client.GetAsync (url);
	        var content = await response.Content.ReadAsStringAsync ();
	        var serializer = new JavaScriptSerializer ();

	        return serializer.Deserialize<List<CategoryResource>> (content);
        }

        /// <summary>
        /// Works depth-first: each category's node is attached before its children are built under
        /// it. Expects every category to carry a children list, empty for leaves.
        /// </summary>
        private void buildTreeView(System.Windows.Forms.TreeNode node, List<CategoryResource> cats)
        {
            foreach (CategoryResource cat in cats)
            {
                System.Windows.Forms.TreeNode child = new System.Windows.Forms.TreeNode(cat.name);
                child.Tag = cat.id;
                node.Nodes.Add (child);
                if (cat.children.Count > 0)
                    buildTreeView(child, (List<CategoryResource>)cat.children);
            }
        }


        private void buildTreeView(TreeViewItem node, List<CategoryResource> cats)
        {

            // Leaves and branches get identical items, and only a category with children recurses.
            // Example: [A{children:[B]}, C] yields A with child B, then C, all under the root.
            for (int i = 0, count = cats.Count; i != count; ++i)
            {
	            if(cats[i].children.Count >0)
	            {
	            	TreeViewItem child = new TreeViewItem();
	            	child.Tag = cats[i].id;
	            	child.Header = cats[i].name;
	            	node.Items.Add (child);
	            	buildTreeView(child,(List<CategoryResource>)cats[i].children);
	            }
	            else
	            {
	                TreeViewItem child = new TreeViewItem();
	            	child.Tag = cats[i].id;
	            	child.Header =cats[i].name;
	            	node.Items.Add (child);
	            }
            }
        }
	}
}
