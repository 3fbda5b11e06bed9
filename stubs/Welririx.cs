// Stand-in for the maker's framework: core, database (Store) and web applets, pages and controls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Page = Welririx.UI.Web.Controls.Page;

namespace Welririx.Core
{
	public enum ResultSeverity
	{
		f_Error
	}

	/// <summary>
	/// Success, or the error messages gathered with +=.
	/// </summary>
	public class Result
	{
		public static readonly Result Success = new Result();
		public string Message = @"";

		public Result()
		{
		}

		public Result(object p_source, Int64 p_code, ResultSeverity p_severity, string p_message)
		{
			Message = p_message;
		}

		public bool IsSuccess { get { return Message == @""; } }

		public static Result operator +(Result p_left, Result p_right)
		{
			return new Result { Message = (p_left.Message + @" " + p_right.Message).Trim() };
		}
	}

	public static class Converter
	{
		public static string CastToString(object p_value)
		{
			return Convert.ToString(p_value);
		}

		public static int CastToInt(object p_value)
		{
			return Convert.ToInt32(p_value);
		}
	}

	public static class NullDefault
	{
		public static readonly DateTime DateTimeDefault = DateTime.MinValue;
	}

	public class UserInfo
	{
	}

	public static class ServerApplication
	{
		public static object NewComponent(string p_moniker, UserInfo p_userInfo)
		{
			return Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(p_moniker)).First(t => t != null));
		}
	}
}

namespace Welririx.Core.Business
{
	public static class Store
	{
		public static readonly XElement Data = XElement.Load(HostingEnvironment.MapPath(@"~/App_Data/Billing.xml"));
	}

	/// <summary>
	/// A business component: a copy of a row of the table named as its class.
	/// </summary>
	public class BusinessComponent
	{
		protected XElement m_Row;

		public BusinessComponent()
		{
			m_Row = new XElement(GetType().Name);
		}

		protected decimal Amount(string p_column)
		{
			return (decimal?)m_Row.Attribute(p_column) ?? 0;
		}

		protected int Key(string p_column)
		{
			return (int?)m_Row.Attribute(p_column) ?? 0;
		}

		protected string Text(string p_column)
		{
			return (string)m_Row.Attribute(p_column);
		}

		protected void Set(string p_column, object p_value)
		{
			m_Row.SetAttributeValue(p_column, p_value);
		}

		private XElement Find(int p_key, string p_column)
		{
			return Store.Data.Elements(m_Row.Name).FirstOrDefault(r => (int?)r.Attribute(p_column) == p_key);
		}

		internal Result LoadByKey(int p_key, string p_column = @"Key")
		{
			XElement row = Find(p_key, p_column);
			if (row == null)
			{
				return new Result(this, 2, ResultSeverity.f_Error, m_Row.Name + @" " + p_key + @" not found.");
			}
			m_Row = new XElement(row);
			return Result.Success;
		}

		protected Result Save()
		{
			Find(Key(@"Key"), @"Key").ReplaceWith(new XElement(m_Row));
			return Result.Success;
		}
	}
}

namespace Welririx.UI.Web
{
	public delegate Result EventDelegate(params object[] p_objects);

	public class CompList : Dictionary<object, string>
	{
		public object GetByID(string p_id)
		{
			return this.First(c => c.Value == p_id).Key;
		}
	}

	public class User
	{
		public UserInfo UserInfo = new UserInfo();

		public bool HasAccess(int p_id)
		{
			return WebConfigurationManager.AppSettings[@"Access"].Split(',').Contains(p_id.ToString());
		}
	}

	public class GridState
	{
		public List<GridRow> SelectedRows = new List<GridRow>();
	}

	public class GridRow
	{
		public Dictionary<string, StrongBox<object>> Cells = new Dictionary<string, StrongBox<object>>();
	}

	public class Command
	{
		public Action<Page> Run;
	}

	public class CmdSetFocus : Command
	{
		public CmdSetFocus(string p_id)
		{
			Run = p => p.SetFocus(p_id);
		}
	}

	public class CmdSetValidationMsg : Command
	{
		public CmdSetValidationMsg(string p_name, string p_message)
		{
			Run = p => ((EditBox)p.FindControl(p_name)).Message = p_message;
		}
	}

	/// <summary>
	/// An applet; those open are kept in session state, newest on top.
	/// </summary>
	public abstract class ChildVisualApplet
	{
		public CompList CompList = new CompList();
		public User CurrentUser = new User();
		public Page Page;
		internal List<Command> m_Commands = new List<Command>();
		internal string m_ViewPage;
		internal string m_Title;
		private EventDelegate m_Callback;

		internal static List<ChildVisualApplet> Applets
		{
			get { return (List<ChildVisualApplet>)(HttpContext.Current.Session[@"Applets"] ?? (HttpContext.Current.Session[@"Applets"] = new List<ChildVisualApplet>())); }
		}

		public static Result Open(string p_moniker, EventDelegate p_callback, params object[] p_args)
		{
			ChildVisualApplet applet = (ChildVisualApplet)ServerApplication.NewComponent(p_moniker, null);
			applet.m_Callback = p_callback;
			Result result = applet.SetDefaultValues();
			result += p_args.Length == 0 ? applet.InitView() : applet.InitView(p_args.Length == 1 ? p_args[0] : p_args);
			if (applet.m_ViewPage != null)
			{
				if (p_callback == null)
				{
					Applets.Clear();
				}
				Applets.Add(applet);
				HttpContext.Current.Response.Redirect(applet.m_ViewPage, false);
			}
			return result;
		}

		protected abstract string PageUrl { get; }
		protected string PagePath { get { return @"~"; } }

		protected virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		protected virtual void CleanUpStateSettings()
		{
		}

		public virtual Result InitView()
		{
			return Result.Success;
		}

		public virtual Result InitView(object p_object)
		{
			return Result.Success;
		}

		protected virtual Result InitialLoad()
		{
			Bind(false);
			return Result.Success;
		}

		internal Result Show(bool p_postBack)
		{
			Bind(!p_postBack);
			return p_postBack ? Result.Success : InitialLoad();
		}

		internal void Bind(bool p_toControls)
		{
			foreach (EditBox box in Page.All(Page).OfType<EditBox>().Where(b => b.DataMember != null))
			{
				string[] path = box.DataMember.Split('.');
				object target = path.Skip(1).Take(path.Length - 2).Aggregate(CompList.GetByID(path[0]), DataBinder.Eval);
				PropertyInfo member = target.GetType().GetProperty(path.Last());
				if (p_toControls)
				{
					box.Value = string.Format(@"{0:C}", member.GetValue(target, null));
				}
				else
				{
					member.SetValue(target, member.PropertyType == typeof(string) ? (object)box.Value : box.Value == @"" ? 0m : decimal.Parse(box.Value, NumberStyles.Currency), null);
				}
			}
		}

		protected Result SetViewPage(string p_url)
		{
			m_ViewPage = p_url;
			return Result.Success;
		}

		protected Result OpenModalWindow(string p_url, int p_width, int p_height, string p_title)
		{
			m_Title = p_title;
			return SetViewPage(p_url);
		}

		protected Result CallChildApplet(string p_moniker, EventDelegate p_callback, params object[] p_args)
		{
			return Open(p_moniker, p_callback, p_args);
		}

		public Result CloseModalView(params object[] p_returns)
		{
			Result result = Result.Success;
			CleanUpStateSettings();
			Applets.Remove(this);
			if (m_Callback != null)
			{
				result += m_Callback(p_returns);
			}
			HttpContext.Current.Response.Redirect(Applets.Count > 0 ? Applets.Last().m_ViewPage : @"~/Default.aspx", false);
			return result;
		}

		protected Control FindControl(string p_id)
		{
			return Page.FindControl(p_id);
		}

		protected string GetDecoratedName(string p_id)
		{
			return FindControl(p_id).UniqueID;
		}

		protected T GetControlValContaining<T>(string p_part)
		{
			Control control = Page.All(Page).First(c => c.ID != null && c.ID.Contains(p_part));
			CheckBox box = control as CheckBox;
			return (T)Convert.ChangeType(box != null ? (object)box.Checked : ((ITextControl)control).Text, typeof(T));
		}

		protected string LoadLocalString(string p_name, params object[] p_args)
		{
			return string.Format(new ResourceManager(GetType()).GetString(p_name), p_args);
		}
	}
}

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// The page of the applet on top.
	/// </summary>
	public class Page : System.Web.UI.Page
	{
		private ChildVisualApplet m_Applet;
		private Result m_Result = Result.Success;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_Applet = ChildVisualApplet.Applets.Last();
			m_Applet.Page = this;
			Title = m_Applet.m_Title;
			m_Result += m_Applet.Show(IsPostBack);
		}

		internal void Run(string p_name)
		{
			MethodInfo method = m_Applet.GetType().GetMethod(p_name);
			m_Result += (Result)method.Invoke(m_Applet, new object[method.GetParameters().Length]);
		}

		public Result AddCommand(Command p_command)
		{
			m_Applet.m_Commands.Add(p_command);
			return Result.Success;
		}

		internal static IEnumerable<Control> All(Control p_parent)
		{
			return p_parent.Controls.Cast<Control>().SelectMany(All).Prepend(p_parent);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			m_Applet.Bind(true);
			m_Applet.m_Commands.ForEach(c => c.Run(this));
			m_Applet.m_Commands.Clear();
			Form.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(m_Result.Message)));
		}
	}

	public class EditBox : TextBox
	{
		public string DataMember { get; set; }
		public string CommandName { get; set; }
		internal string Message;

		public string Value { get { return Text; } set { Text = value; } }

		protected override void Render(HtmlTextWriter p_writer)
		{
			base.Render(p_writer);
			p_writer.Write(@" " + HttpUtility.HtmlEncode(Message));
		}

		protected override void OnTextChanged(EventArgs e)
		{
			((Page)Page).Run(CommandName);
		}
	}

	public class Button : System.Web.UI.WebControls.Button
	{
		protected override void OnClick(EventArgs e)
		{
			((Page)Page).Run(CommandName);
		}
	}

	public class GroupArea : Panel
	{
	}

	public class HTMLComments : Literal
	{
	}

	public class Label : System.Web.UI.WebControls.Label
	{
	}

	public class NavigationBar : Panel
	{
	}
}
