/*
 * Base of the add-blog wizard pages. It casts the inherited Wizard to NewBlogWizardForm and
 * exposes that form's fields as properties. This way every page reads and writes the same
 * BlogConfigInfo, blog lists, categories, logger and configurations. Each property goes back to
 * the form on every access, so a page can use them only while it belongs to a NewBlogWizardForm.
 */
using System;
using GarbeBex.WizardBase;

namespace QuabeRex.NewBlogWizard
{
	/// <summary>
	/// Base of the Add-a-blog wizard's pages: the data the pages share lives in NewBlogWizardForm's
	/// fields, reached through these properties.
	/// </summary>
	public class NewBlogWizardInitPage : IntWizardPage
	{
		public NewBlogWizardInitPage()
		{
		}

		private NewBlogWizardForm Form
		{
			// This cast throws InvalidCastException if the page's Wizard is another type of
			// wizard.
			get { return (NewBlogWizardForm)Wizard; }
		}

		public BlogConfigInfo NBWBlogConfigInfo
		{
			// Getter only: pages change the shared object's properties but cannot replace the
			// object.
			get { return Form.blogConfigInfo; }
		}

		public ZenveVia.BloggerBlogInfo[] BloggerBlogInfos
		{
			get { return Form.bBlogInfos; }
			set { Form.bBlogInfos = value; }
		}

		public ZenveVia.BlogInfo[] BlogInfos
		{
			get { return Form.blogInfos; }
			set { Form.blogInfos = value; }
		}

		public ZenveVia.MetaWeblogCategory[] MWCategories
		{
			get { return Form.mwCategories; }
			set { Form.mwCategories = value; }
		}

		public string[] CategoriesNames
		{
			get { return Form.categoryNames; }
			set { Form.categoryNames = value; }
		}

		public WebServiceLogger WSLogger
		{
			get { return Form.wsLogger; }
			set { Form.wsLogger = value; }
		}

		public BlogConfigurations BlogConfigs
		{
			// Read-only like NBWBlogConfigInfo; pages work on the form's one BlogConfigurations
			// instance.
			get { return Form.blogConfigs; }
		}
	}
}
