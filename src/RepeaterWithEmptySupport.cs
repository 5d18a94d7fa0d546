using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System;

namespace Talbenor.Web.UI
{
  /// <summary>
  /// The repeater with empty.
  /// </summary>
  public class RepeaterWithEmptySupport : Repeater
  {
    /// <summary>
    /// The on data binding.
    /// </summary>
    /// <param name="e">The e.</param>
    protected override void OnDataBinding(EventArgs e)
    {
      base.OnDataBinding(e);
      HandleEmptyData();
    }

    protected override void CreateChildControls()
    {
      base.CreateChildControls();
      HandleEmptyData();
    }

    private void HandleEmptyData()
    {
      // Items is checked after the base binding has run. With no rows the rendered items are
      // dropped and the empty template is shown instead.
      if (Items.Count <= 0 && EmptyTemplate != null)
      {
        Controls.Clear();

        if (ShowHeaderWhenEmpty)
        {
          // The header and footer templates must be set when their ShowWhenEmpty flags are true,
          // otherwise a NullReferenceException is thrown.
          HeaderTemplate.InstantiateIn(this);
        }

        EmptyTemplate.InstantiateIn(this);

        if (ShowFooterWhenEmpty)
        {
          FooterTemplate.InstantiateIn(this);
        }
      }

      if (Items.Count <= 0 && EmptyTemplate == null)
      {
        // With no rows and no empty template the control hides itself. It is shown again when a
        // later bind has data.
        Visible = false;
        ViewState["HiddenWhenEmpty"] = true;
      }
      else if (ViewState["HiddenWhenEmpty"] != null)
      {
        ViewState.Remove("HiddenWhenEmpty");
        Visible = true;
      }
    }

    [Category("Data"), PersistenceMode(PersistenceMode.InnerProperty),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ITemplate EmptyTemplate { get; set; }
    public bool ShowHeaderWhenEmpty { get; set; }
    public bool ShowFooterWhenEmpty { get; set; }
  }
}
