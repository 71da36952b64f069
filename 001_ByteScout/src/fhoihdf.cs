/*
 * Wraps PDF dictionaries that describe actions in typed objects and keeps each action's child list
 * in step with the dictionary that stores it. ActionBase.Create reads the action_type_str name and
 * picks a concrete subclass. ActionList builds its items through Create, from either a single
 * dictionary or an array held under one key of an owner dictionary, and copies each Add, RemoveAt
 * and Clear into that entry. Adding an action first binds it to the list's context, so the list
 * keeps the bound result rather than the object passed in.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;

internal abstract class ActionBase
{
	/// <summary>
	/// Set at construction and replaced by Propagate, which also pushes it down to every child
	/// action.
	/// </summary>
	private Context context;
	private ActionList children;
	public abstract ActionKind2 Kind
	{
		get;
	}
	internal abstract ActionBase Bind(Context context);
	internal abstract PdfDictionary2 GetConfig();
	public ActionList Children
	{
		// Built on first access from the action_list entry, using the context held at that moment;
		// a later change of context reaches the children only through Propagate.
		get
		{
			if (children == null)
			{
				children = new ActionList(GetConfig()["action_list"], context, GetConfig(), "action_list");
			}
			return children;
		}
	}
	internal Context Context
	{
		get { return context; }
		set { context = value; }
	}
	internal ActionBase(Context context)
	{
		this.context = context;
	}
	/// <summary>
	/// Replaces the context here and then in each child, recursively, but only when the config has
	/// an action_list entry; reading Children here builds the lazy list if needed.
	/// </summary>
	internal virtual void Propagate(Context context)
	{
		this.context = context;
		if (GetConfig()["action_list"] != null)
		{
			ActionList actions = Children;
			for (int i = 0; i < actions.Count; i++)
			{
				actions[i].Propagate(context);
			}
		}
	}
	/// <summary>
	/// Returns null when config is null, when action_type_str is missing or is not a name, or when
	/// the name matches none of the known types, so callers must handle null.
	/// </summary>
	internal static ActionBase Create(PdfDictionary2 config, Context context)
	{
		if (config == null)
		{
			return null;
		}
		PdfName typeName = config["action_type_str"] as PdfName;
		if (typeName == null)
		{
			return null;
		}
		string text = typeName.GetName();
		switch (text)
		{
			case "move_up_down":
				return new Container(config, context);
			case "sync_down_repetitive":
				return new FlaggedTextNode(config, context);
			case "hide":
				return new TargetNode(config, context);
			case "sync_up_repetitive":
				return new Cookie(config, context);
			case "show":
				return new StringNode(config, context);
			case "offset_y_repetitive":
				return new BindingNode(config, context);
			case "offset_x":
				return new Toggle3(config, context);
			case "sync_down_left":
				return new CollectionNode(config, context);
			case "offset_x_repetitive":
				return new Label(config, context);
			case "sync_right":
				return new Pan(config, context);
			case "left_right":
				return new TextFieldNode(config, context);
			case "offset_y":
				return new Marker2(config, context);
			case "resize":
				return new ToggleNode(config, context);
		}
		// Names not handled by the switch are compared, in this order, with strings returned by
		// ResourceStrings.DecodeString.
		if (text == ResourceStrings.DecodeString("", 62245))
		{
			return new ReferenceNode(config, context);
		}
		if (text == ResourceStrings.DecodeString("", 58214))
		{
			return new WebResource(config, context);
		}
		if (text == ResourceStrings.DecodeString("", 61926))
		{
			return new EncodedTextNode(config, context);
		}
		if (text == ResourceStrings.DecodeString("", 63463))
		{
			return new Group2(config, context);
		}
		if (text == ResourceStrings.DecodeString("", 58236))
		{
			return new ConfigAction(config, context);
		}
		return null;
	}
}
internal class ActionList : System.Collections.Generic.IEnumerable<ActionBase>
{
	private readonly List<ActionBase> items;
	private readonly PdfDictionary2 owner;
	private readonly string key;
	private readonly Context context;
	[IndexerName("Item")]
	public ActionBase this[int index]
	{
		get
		{
			return items[index];
		}
	}
	public int Count
	{
		get
		{
			return items.Count;
		}
	}
	/// <summary>
	/// A single dictionary gives a one-item list and an array gives one item per element; elements
	/// that are not dictionaries or have an unknown type become null items, and any other value
	/// leaves the list empty.
	/// </summary>
	internal ActionList(PdfObject value, Context context, PdfDictionary2 owner, string key)
	{
		items = new List<ActionBase>();
		this.context = context;
		this.owner = owner;
		this.key = key;
		if (value == null)
		{
			return;
		}
		if (value is PdfDictionary2)
		{
			items.Add(ActionBase.Create(value as PdfDictionary2, context));
			return;
		}
		if (!(value is PdfArray))
		{
			return;
		}
		PdfArray array = value as PdfArray;
		int i = 0;
		while (i < array.Count)
		{
			items.Add(ActionBase.Create(array[i] as PdfDictionary2, context));
			i++;
		}
	}
	public void Add(ActionBase action)
	{
		if (action == null)
		{
			throw new ArgumentNullException();
		}
		// A missing key or a single stored dictionary is replaced by an array, and the old
		// dictionary goes in first so the stored order matches items; for example, one stored
		// dictionary plus one added action gives an array of two.
		PdfObject existing = owner[key];
		if (existing == null || existing is PdfDictionary2)
		{
			owner.Set(key, new PdfArray());
		}
		PdfArray array = owner[key] as PdfArray;
		if (existing is PdfDictionary2)
		{
			array.Add(existing);
		}
		// Both the item list and the array receive the bound action and its config, not the
		// caller's object.
		ActionBase bound = action.Bind(context);
		items.Add(bound);
		array.Add(bound.GetConfig());
	}
	public void RemoveAt(int index)
	{
		if (index < 0)
		{
			throw new IndexOutOfRangeException();
		}
		if (index >= Count)
		{
			throw new IndexOutOfRangeException();
		}
		items.RemoveAt(index);
		// Removing the last item deletes the whole key instead of leaving an empty array.
		if (items.Count == 0)
		{
			owner.Remove(key);
		}
		else
		{
			(owner[key] as PdfArray).RemoveAt(index);
		}
	}
	public void Clear()
	{
		items.Clear();
		owner.Remove(key);
	}
	[ComVisible(false)]
	public IEnumerator<ActionBase> GetEnumerator()
	{
		return items.GetEnumerator();
	}
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
internal class ConfigAction : ActionBase
{
	private PdfDictionary2 config;
	public override ActionKind2 Kind
	{
		get
		{
			return ActionKind2.Resize;
		}
	}
	internal ConfigAction(PdfDictionary2 config, Context context) : base(context)
	{
		this.config = config;
	}
	/// <summary>
	/// Builds a new dictionary with fixed name and value entries plus the Clone() results of width
	/// and height when present. Child actions are then re-added through Add, which binds each one
	/// to the new context in turn.
	/// </summary>
	internal override ActionBase Bind(Context context)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set("name", new PdfName("Resize"));
		copy.Set("value", new PdfName("<Size />"));
		string[] array = new string[]
		{
			"width",
			"height"
		};
		string[] array2 = array;
		for (int i = 0; i < (array2.Length); i++)
		{
			string text = array2[i];
			PdfObject value = config[text];
			if (value != null)
			{
				copy.Set(text, value.Clone());
			}
		}
		ConfigAction action = new ConfigAction(copy, context);
		if (config["actions"] != null)
		{
			for (int j = 0; j < (Children.Count); j++)
			{
				action.Children.Add(Children[j]);
			}
		}
		return action;
	}
	internal override PdfDictionary2 GetConfig()
	{
		return config;
	}
}
