/*
 * Event handlers and helpers that let the user edit template objects (fields and tables) in the
 * main form and keep them in step with the rectangles drawn in the PDF viewer. Creation helpers
 * append a new object to template.Objects, and their UI callers then mark the template dirty,
 * refresh the list and show the new object's details. The detail-editor handlers write into the
 * TemplateObject stored in the Tag of the control they edit. RefreshSelections rebuilds the
 * viewer's selections from the template, and each selection carries its TemplateObject as user
 * data, so deletes and moves find the object by reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ByteScout.DocumentParser;
using Bytescout.PDFViewer;
using Newtonsoft.Json;

internal partial class MainForm : Form
{
	/// <summary>
	/// Runs only when the user has changed the text. Setting e.Cancel rejects anything that is not
	/// an invariant-culture integer of at least 1, so "0", "-3" and "abc" are all refused.
	/// </summary>
	private void ValidatePageIndex(object sender, CancelEventArgs e)
	{
		if (DescriptionBox.Modified)
		{
			int _;
			var parsed_result = Int32.TryParse(DescriptionBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
			if (!parsed_result)
			{
				e.Cancel = true;
				MessageBox.Show(StringDecoder.Decode("", 59134), "Value is not valid");
			}
			else
			{
				if (_ < 1)
				{
					e.Cancel = true;
					MessageBox.Show("Page Index cannot be lower than 1", "Value is not valid");
				}
			}
		}
	}

	/// <summary>
	/// The box shows a 1-based page number but the model stores it 0-based: typing 3 stores 2.
	/// </summary>
	private void ApplyPageIndex(object sender, EventArgs e)
	{
		var templateObject = (TemplateObject)DescriptionBox.Tag;
		if (Int32.TryParse(DescriptionBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var pageIndex))
		{
			switch (templateObject.ObjectType)
			{
				case TemplateObjectType.field:
					templateObject.FieldProperties.PageIndex = pageIndex - 1;
					break;
				// Objects other than fields get the page on both table bounds, creating either
				// bound first if it is null, so start and end always land on the same page.
				default:
					if (templateObject.TableProperties.Start == null)
						templateObject.TableProperties.Start = new TemplateTableBoundProperty();

					templateObject.TableProperties.Start.PageIndex = pageIndex - 1;

					if (templateObject.TableProperties.End == null)
						templateObject.TableProperties.End = new TemplateTableBoundProperty();
					templateObject.TableProperties.End.PageIndex = pageIndex - 1;
					break;
			}
			IsDirty = true;
			objectListBox.Invalidate();

			// Redraws the viewer rectangles so an object moved to another page vanishes from, or
			// appears on, the current one.
			RefreshSelections();
		}
	}

	private void ExpressionChanged(object sender, EventArgs e)
	{
		((TemplateObject)InputBox.Tag).FieldProperties.Expression = InputBox.Text;
		IsDirty = true;
	}

	private void DataTypeChanged(object sender, EventArgs e)
	{
		TemplateFieldProperties fieldProperties = ((TemplateObject)PrimaryComboBox.Tag).FieldProperties;
		// Combo items are string arrays in which element 1 holds the value stored in the model.
		fieldProperties.DataType = ((string[])PrimaryComboBox.SelectedItem)[1];
		// DateFormatChanged is detached while SelectedIndex is reset to 0, so that reset does not
		// overwrite the model's DateFormat. It is reattached below.
		dateFormatComboBox.SelectedIndexChanged -= DateFormatChanged;
		var date = fieldProperties.DataType == "Date";
		if (date)
		{
			expressionLabel.Visible = fieldProperties.FieldType != (TemplateFieldType)5;
			InputBox.Visible = fieldProperties.FieldType != (TemplateFieldType)5;
			dateFormatLabel.Visible = true;
			dateFormatComboBox.Visible = true;
			dateFormatComboBox.SelectedIndex = 0;
		}
		else
		{
			expressionLabel.Visible = fieldProperties.FieldType != (TemplateFieldType)5;
			InputBox.Visible = fieldProperties.FieldType != (TemplateFieldType)5;
			InputBox.Text = fieldProperties.Expression;
			dateFormatLabel.Visible = false;
			dateFormatComboBox.Visible = false;
		}
		dateFormatComboBox.SelectedIndexChanged += DateFormatChanged;

		IsDirty = true;
	}

	/// <summary>
	/// Index -1 means no list item is chosen, for example while free text is typed.
	/// DateFormatTextChanged covers that case.
	/// </summary>
	private void DateFormatChanged(object sender, EventArgs e)
	{
		TemplateObject templateObject = (TemplateObject)PrimaryComboBox.Tag;
		if (dateFormatComboBox.SelectedIndex == -1)
		{
			return;
		}
		templateObject.FieldProperties.DateFormat = ((string[])dateFormatComboBox.SelectedItem)[1];
		IsDirty = true;
	}

	private void DateFormatTextChanged(object sender, EventArgs e)
	{
		((TemplateObject)PrimaryComboBox.Tag).FieldProperties.DateFormat = dateFormatComboBox.Text;
		IsDirty = true;
	}

	/// <summary>
	/// As with the date format, -1 leaves the current merging rule unchanged.
	/// </summary>
	private void RowMergingChanged(object target_table, EventArgs e)
	{
		TemplateObject template_object = (TemplateObject)PrimaryComboBox.Tag;
		if (TertiaryComboBox.SelectedIndex == -1)
		{
			return;
		}
		template_object.TableProperties.RowMergingRule = ((string[])TertiaryComboBox.SelectedItem)[1];
		IsDirty = true;
	}

	private void RegexChanged(object sender, EventArgs e)
	{
		((TemplateObject)PrimaryComboBox.Tag).FieldProperties.Regex = regexCheckBox.Checked;
		IsDirty = true;
	}

	/// <summary>
	/// Unedited text is ignored. Valid JSON replaces the whole TableProperties object, not single
	/// members. A parse error cancels validation, keeping focus in the box, and shows the exception
	/// message.
	/// </summary>
	private void ValidateTableJson(object sender, CancelEventArgs e)
	{
		TemplateObject templateObject = (TemplateObject)PrimaryComboBox.Tag;
		if (!tableJsonBox.Modified)
		{
			return;
		}
		try
		{
			templateObject.TableProperties = JsonConvert.DeserializeObject<TemplateTableProperties>(tableJsonBox.Text);
		}
		catch (Exception ce)
		{
			e.Cancel = true;
			MessageBox.Show(ce.Message, "An exception has occurred");
		}
	}

	/// <summary>
	/// A field is drawn only if it has a rectangle and its PageIndex equals the current page. A
	/// table is drawn only if HasTableBounds passes and Start.PageIndex matches. PageIndex -2 also
	/// matches when the last page is shown: with PageCount 5 and current page 4, a -2 object is
	/// drawn. The result replaces every selection in the viewer.
	/// </summary>
	private void RefreshSelections()
	{
		List<SelectionData> list = new List<SelectionData>();
		if (template != null && template.Objects != null)
		{
			foreach (TemplateObject templateObject in template.Objects)
			{
				TemplateObjectType objectType = templateObject.ObjectType;
				if (objectType != TemplateObjectType.field)
				{
					if (objectType != TemplateObjectType.table || !HasTableBounds(templateObject))
					{
						continue;
					}
					if (templateObject.TableProperties.Start.PageIndex != pdfViewer.CurrentPageIndex && (templateObject.TableProperties.Start.PageIndex != -2 || pdfViewer.CurrentPageIndex != pdfViewer.PageCount - 1))
					{
						continue;
					}
				}
				else if (templateObject.FieldProperties.Rectangle == null || (templateObject.FieldProperties.PageIndex != pdfViewer.CurrentPageIndex && (templateObject.FieldProperties.PageIndex != -2 || pdfViewer.CurrentPageIndex != pdfViewer.PageCount - 1)))
				{
					continue;
				}
				list.Add(new SelectionData(GetObjectBounds(templateObject), templateObject));
			}
		}
		pdfViewer.SetSelectionAndUserData(list.ToArray());
	}

	/// <summary>
	/// Numbering starts at 1 and rises until no name matches without regard to case. If "Template
	/// Object 1" and "template object 2" exist, the result is "Template Object 3". template.Objects
	/// must not be null.
	/// </summary>
	private string CreateUniqueName(string baseName)
	{
		int i = 0;
		string text;
		while (true)
		{
			++i;
			text = string.Format("{0} {1}", baseName, i);
			if (!template.Objects.Exists((TemplateObject j) => string.Compare(j.Name, text, StringComparison.OrdinalIgnoreCase) == 0))
				break;
		}
		return text;
	}

	private bool IsNameUnique(TemplateObject templateObject, string value)
	{
		foreach (TemplateObject j in template.Objects)
		{
			if (j != templateObject && string.Compare(j.Name, templateObject.Name, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Builds a field of type 3 with the drawn rectangle. pageIndex is taken as given, in the
	/// viewer's 0-based numbering.
	/// </summary>
	private TemplateObject AddTextObject(string name, RectangleF rectangle, string expression, int pageIndex, string dataType, string dateFormat)
	{
		string newName = name ?? CreateUniqueName("Template Object");

		TemplateObject templateObject = new TemplateObject
		{
			Name = newName,
			ObjectType = TemplateObjectType.field,
			FieldProperties = new TemplateFieldProperties
			{
				FieldType = (TemplateFieldType)3,
				Rectangle = ToArray(rectangle),
				Expression = expression,
				PageIndex = pageIndex,
				DataType = dataType,
				DateFormat = dateFormat
			}
		};
		template.Objects.Add(templateObject);
		return templateObject;
	}

	/// <summary>
	/// Field types 4 and 5 get the "Footer Text" base name. These fields have no rectangle and no
	/// page set here, so RefreshSelections never draws them.
	/// </summary>
	private TemplateObject AddFieldObject(string name, TemplateFieldType fieldType, string expression, string dataType, string dateFormat)
	{
		string baseName;
		switch (fieldType)
		{
			case (TemplateFieldType)4:
			case (TemplateFieldType)5:
				baseName = "Footer Text";
				break;
			default:
				baseName = "Template Object";
				break;
		}

		string newName = name ?? CreateUniqueName(baseName);
		TemplateObject templateObject = new TemplateObject
		{
			Name = newName,
			ObjectType = TemplateObjectType.field,
			FieldProperties = new TemplateFieldProperties
			{
				FieldType = fieldType,
				Expression = expression,
				DataType = dataType,
				DateFormat = dateFormat
			}
		};
		template.Objects.Add(templateObject);
		return templateObject;
	}

	/// <summary>
	/// SetObjectBounds fills in the table's bounds before the object joins the list.
	/// </summary>
	private TemplateObject AddTableObject(string name, RectangleF rectangle, int pageIndex)
	{
		string newName = name ?? CreateUniqueName("Template table");
		TemplateObject templateObject = new TemplateObject
		{
			Name = newName,
			ObjectType = TemplateObjectType.table,
			TableProperties = new TemplateTableProperties()
		};
		SetObjectBounds(templateObject, rectangle, pageIndex);
		template.Objects.Add(templateObject);
		return templateObject;
	}

	/// <summary>
	/// The row expression splits a line on tabs into three named groups, one for each of the three
	/// default columns. Start and end are found by their regex expressions instead of a rectangle.
	/// </summary>
	private TemplateObject AddDefaultTableObject(string name)
	{
		string newName = name ?? CreateUniqueName("Template table");
		TemplateObject templateObject = new TemplateObject
		{
			Name = newName,
			ObjectType = TemplateObjectType.table,
			TableProperties = new TemplateTableProperties
			{
				Start = new TemplateTableBoundProperty
				{
					Expression = "(?<footer>^)Top",
					Regex = true
				},
				End = new TemplateTableBoundProperty
				{
					Expression = "(?<footer>^)End",
					Regex = true
				},
				Row = new TemplateTableRowProperty
				{
					Expression = "(?<col1>.*?)\\t(?<col2>.*?)\\t(?<col3>.*)",
					Regex = true
				},
				Columns = new List<TemplateTableColumnProperty>
				{
					new TemplateTableColumnProperty
					{
						Name = "Name",
						DataType = "String"
					},
					new TemplateTableColumnProperty
					{
						Name = "Amount",
						DataType = "String"
					},
					new TemplateTableColumnProperty
					{
						Name = "Date",
						DataType = "String"
					}
				}
			}
		};
		template.Objects.Add(templateObject);
		return templateObject;
	}

	/// <summary>
	/// Nothing happens without a list selection or if the user answers No. The viewer rectangle is
	/// matched by reference on its UserData, and is removed only if one exists, since fields
	/// without a rectangle have none.
	/// </summary>
	private void DeleteSelectedObject()
	{
		if (objectListBox.SelectedIndex == -1)
		{
			return;
		}
		if (MessageBox.Show("Are you sure you want to remove the selected object?", "Confirm Delete", MessageBoxButtons.YesNo) == DialogResult.No)
		{
			return;
		}
		var templateObject = (TemplateObject)objectListBox.SelectedItem;
		int index = Array.FindIndex(pdfViewer.GetSelectionAndUserData(), (SelectionData i) => i.UserData == templateObject);
		if (index != -1)
		{
			pdfViewer.RemoveSelectionAt(index);
		}
		template.Objects.Remove(templateObject);
		IsDirty = true;
		RefreshObjectList();
		ShowObjectDetails(null);
	}

	/// <summary>
	/// Rebuilds the viewer rectangles and the object list, then clears the detail panel.
	/// </summary>
	private void ReloadObjects(object sender, EventArgs e)
	{
		RefreshSelections();
		RefreshObjectList();
		ShowObjectDetails(null);
	}

	/// <summary>
	/// The entered text is stored both in StatusMessage and as the viewer's document password.
	/// </summary>
	private void PromptDocumentPassword(object sender, EventArgs e)
	{
		StatusMessage = TemplateEditor.InputBox.Show("Please enter the template file password", "Password");
		pdfViewer.DocumentPassword = StatusMessage;
	}

	private void RefreshObjectList(object sender, EventArgs e)
	{
		RefreshSelections();
		objectListBox.Refresh();
		ShowObjectDetails(null);
	}

	/// <summary>
	/// listIndex indexes the viewer's selection list.
	/// </summary>
	private void OnSelectionChanged(object sender, SelectionChange change, int listIndex)
	{
		switch (change)
		{
			// A new rectangle drawn in the viewer becomes a new text object on the current page,
			// and the object is attached to that selection as its user data.
			case (SelectionChange)1:
			{
				TemplateObject templateObject = AddTextObject(null, pdfViewer.SelectionInPoints[listIndex], null, pdfViewer.CurrentPageIndex, null, null);
				pdfViewer.UpdateSelectionUserData(listIndex, templateObject);
				IsDirty = true;
				RefreshObjectList();
				objectListBox.SelectedItem = templateObject;
				ShowObjectDetails(templateObject);
				return;
			}
			// An existing rectangle that changed is traced back to its object by reference through
			// the user data, and the new rectangle and current page are written into the object.
			case 0:
			{
				SelectionData userData = pdfViewer.GetSelectionAndUserData()[listIndex];
				TemplateObject templateObject = template.Objects.Find((TemplateObject i) => i == userData.UserData);
				SetObjectBounds(templateObject, userData.Rectangle, pdfViewer.CurrentPageIndex);
				IsDirty = true;
				objectListBox.SelectedItem = templateObject;
				ShowObjectDetails(templateObject);
				break;
			}
		}
	}

	private void DeleteKeyPressed(object sender, Keys key, ref bool handled)
	{
		if (key == Keys.Delete)
			DeleteSelectedObject();
	}

	/// <summary>
	/// Puts a "Remove Object" item and a separator at the top of the viewer's context menu. The
	/// item is disabled when no selection is active.
	/// </summary>
	private void ShowSelectionMenu(object sender, ContextMenuStrip contextMenu)
	{
		contextMenu.Items.Insert(0, new ToolStripMenuItem("Remove Object", null, RemoveActiveSelection)
		{
			Enabled = !(pdfViewer.ActiveSelectionIndex == -1)
		});
		contextMenu.Items.Insert(1, new ToolStripSeparator());
	}

	/// <summary>
	/// Each new 200 x 25 box is placed at InitialOffset, and the offset then moves by (20, 30), so
	/// an offset of (x, y) becomes (x + 20, y + 30) and repeated adds cascade down the page.
	/// </summary>
	private void AddTextBoxAtCascade(object sender, EventArgs e)
	{
		var defaultSize = new SizeF(200, 25);

		RectangleF rectangle = new RectangleF(InitialOffset.X, InitialOffset.Y, defaultSize.Width, defaultSize.Height);

		var objectToAdd = AddTextObject(null, rectangle, null, pdfViewer.CurrentPageIndex, null, null);
		pdfViewer.ActiveSelectionIndex = pdfViewer.AddSelectionInPoints(rectangle, objectToAdd);

		InitialOffset = PointF.Add(InitialOffset, new SizeF(20, 30));
		IsDirty = true;
		RefreshObjectList();
		objectListBox.SelectedItem = objectToAdd;
		ShowObjectDetails(objectToAdd);
	}

	/// <summary>
	/// The rectangle spans the page width less a 20-point margin on each side and is 200 points
	/// tall, centred vertically. On a 612 x 792 page it is (20, 296, 572, 200).
	/// </summary>
	private void AddTableAtPageCenter(object sender, EventArgs e)
	{
		SizeF pageRectangle = pdfViewer.GetPageRectangle();
		RectangleF rectangle = new RectangleF(20, pageRectangle.Height / 2 - 100, pageRectangle.Width - 40, 200);

		var objectToAdd = AddTableObject(null, rectangle, pdfViewer.CurrentPageIndex);
		pdfViewer.ActiveSelectionIndex = pdfViewer.AddSelectionInPoints(rectangle, objectToAdd);

		IsDirty = true;
		RefreshObjectList();
		objectListBox.SelectedItem = objectToAdd;
		ShowObjectDetails(objectToAdd);
	}

	/// <summary>
	/// Adds a field of type 2 with no rectangle, so it appears in the list but not in the viewer.
	/// </summary>
	private void AddTextField(object sender, EventArgs e)
	{
		var objectToAdd = AddFieldObject(null, (TemplateFieldType)2, null, null, null);
		IsDirty = true;
		RefreshObjectList();
		objectListBox.SelectedItem = objectToAdd;
		ShowObjectDetails(objectToAdd);
	}

	private void AddDefaultTable(object sender, EventArgs e)
	{
		var objectToAdd = AddDefaultTableObject(null);
		IsDirty = true;
		RefreshObjectList();
		objectListBox.SelectedItem = objectToAdd;
		ShowObjectDetails(objectToAdd);
	}

	private void AddFieldOfTypeFour(object sender, EventArgs e)
	{
		var templateObject = AddFieldObject(null, (TemplateFieldType)4, null, null, null);
		IsDirty = true;
		RefreshObjectList();
		objectListBox.SelectedItem = templateObject;
		ShowObjectDetails(templateObject);
	}

	/// <summary>
	/// A type 5 field is given the current viewer page as its PageIndex, unlike the other
	/// rectangle-less fields.
	/// </summary>
	private void AddPageIndexField(object sender, EventArgs e)
	{
		var templateObject = AddFieldObject(null, (TemplateFieldType)5, null, null, null);
		templateObject.FieldProperties.PageIndex = pdfViewer.CurrentPageIndex;
		IsDirty = true;
		RefreshObjectList();
		objectListBox.SelectedItem = templateObject;
		ShowObjectDetails(templateObject);
	}

	/// <summary>
	/// Deletion still asks for confirmation through DeleteSelectedObject.
	/// </summary>
	private void DeleteButtonClick(object sender, EventArgs e)
	{
		DeleteSelectedObject();
	}

	private void HandleMouseEvent(object sender, MouseEventArgs e, ref bool handled)
	{
	}
}
