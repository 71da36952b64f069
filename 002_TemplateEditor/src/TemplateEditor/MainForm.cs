/*
 * Part of the main editor window: it draws the template-object list, keeps the PDF viewer in step
 * with the selected object, maps keyboard shortcuts to viewer navigation and zoom, and runs
 * detection and test passes against the loaded test document. Selecting an object scrolls the
 * viewer to that object's page and highlights the viewer selection whose user data is that same
 * object. Field detection results are cached in CellValues, with ActiveRowIndex as the cursor into
 * them, and both are reset whenever the selection changes. Table tests and the full preview are
 * shown as child forms embedded in the split container's second panel, replacing any form already
 * there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Bytescout.PDFViewer;
using ByteScout.DocumentParser;
using System.Text;
using System.Text.RegularExpressions;

using TemplateEditor.Properties;

	internal partial class MainForm: Form
	{
		/// <summary>
		/// Owner-draws one list row: an icon chosen by object kind, the object name, and a
		/// right-aligned page label for objects that have a location on the document.
		/// </summary>
		private void DrawListItem(object sender, DrawItemEventArgs e)
		{
			// The framework can request a draw with index -1, for example when the list is empty,
			// so there is no item to render.
			if (e.Index == -1) {
				return;
			}
			using (Brush backgroundBrush = new SolidBrush(objectListBox.BackColor))
			using (Brush selectedBackgroundBrush = new SolidBrush(e.BackColor))
			{
				e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
				TemplateObject templateObject = (TemplateObject) (objectListBox.Items[e.Index]);
				// Fields with a rectangle, macro fields, static fields and other fields each get
				// their own icon; tables get one icon when they have bounds and another when they
				// do not.
				Bitmap bitmap = templateObject.ObjectType == TemplateObjectType.field ?
					(templateObject.FieldProperties?.Rectangle != null ? Resources.BitmapResource5 :
					(templateObject.FieldProperties?.FieldType == TemplateFieldType.macros ?	Resources.BitmapResource7 :
					(templateObject.FieldProperties?.FieldType == TemplateFieldType.@static ? Resources.BitmapResource8 : Resources.BitmapResource6))) :
					(HasTableBounds(templateObject) ?	Resources.BitmapResource9 : Resources.BitmapResource10);
				e.Graphics.DrawImage(bitmap, new Point(e.Bounds.X + 2, e.Bounds.Y + 4));
				// objectPageIndex stays -1 unless the object has a location; -2 is the marker for
				// the last page.
				int objectPageIndex = -1;
				bool objectExists = false;
				if (templateObject.ObjectType == TemplateObjectType.field)
				{
					if (templateObject.FieldProperties?.Rectangle != null)
					{
						objectExists = true;
						objectPageIndex = templateObject.FieldProperties.PageIndex;
					}
				}
				else if (templateObject.ObjectType == TemplateObjectType.table && HasTableBounds(templateObject))
				{
					objectExists = true;
					objectPageIndex = templateObject.TableProperties.Start.PageIndex;
				}
				// Names of objects that sit on a page other than the one currently shown are
				// greyed out, unless the row is selected.
				Color textColor = 0 != (e.State & DrawItemState.Selected) ? SystemColors.HighlightText :
					(objectExists && objectPageIndex != pdfViewer.CurrentPageIndex ? SystemColors.GrayText : SystemColors.WindowText);

				// The text area starts 16 pixels in, leaving the icon drawn at X + 2 uncovered by
				// the selection fill.
				Rectangle trect = e.Bounds;
				trect.X += 16;
				e.Graphics.FillRectangle(selectedBackgroundBrush, trect);
				TextRenderer.DrawText(e.Graphics, templateObject.Name, e.Font, trect, textColor, e.BackColor, TextFormatFlags.Default);
				if (objectExists && objectPageIndex != -1)
				{
					// The label shows a one-based page number, so page index 0 is formatted with
					// 1; -2 shows the last-page text instead.
					string str = objectPageIndex == -2 ? Messages.Last : String.Format(Messages.NStPage, objectPageIndex + 1);
					// Drawing right-aligned inside a rectangle 20 pixels narrower keeps the page
					// label clear of the row's right edge.
					trect.Width -= 20;
					textColor = 0 == (e.State & DrawItemState.Selected) ? SystemColors.GrayText : SystemColors.HighlightText;
					TextRenderer.DrawText(e.Graphics, str, e.Font, trect, textColor, e.BackColor, TextFormatFlags.Right);
				}
				if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
				{
					ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds);
				}
			}
		}

		/// <summary>
		/// Keeps the viewer and the details panel in step with the list selection; with no
		/// selection it only clears the details.
		/// </summary>
		private void OnSelectedObjectChanged(object sender, EventArgs e)
		{
			if (objectListBox.SelectedIndex != -1)
			{
				TemplateObject templateObject = (TemplateObject)objectListBox.SelectedItem;

				// Move the document viewer to the corresponding location.
				if (templateObject.ObjectType == TemplateObjectType.field)
				{
					if (templateObject.FieldProperties.Rectangle != null && pdfViewer.IsDocumentLoaded)
					{
						// Page index -2 is resolved to the document's actual last page before it
						// is compared or applied.
						int pageIndex = templateObject.FieldProperties.PageIndex == -2 ? pdfViewer.PageCount - 1 : templateObject.FieldProperties.PageIndex; // -2: Last page.

						// The upper-bound check skips navigation when the stored page is past the
						// end of the loaded document, so a template made for a longer document
						// does not move the viewer out of range.
						if (pageIndex != pdfViewer.CurrentPageIndex && pageIndex < pdfViewer.PageCount)
						{
							pdfViewer.CurrentPageIndex = pageIndex;
						}
						// Finds the viewer selection whose user data is this same object instance;
						// FindIndex yields -1 when there is none, which leaves no active
						// selection.
						pdfViewer.ActiveSelectionIndex = Array.FindIndex(pdfViewer.GetSelectionAndUserData(), d => object.ReferenceEquals(templateObject, d.UserData));
					}
				}
				else if (templateObject.ObjectType == TemplateObjectType.table)
				{
					if (HasTableBounds(templateObject))
					{
						if (pdfViewer.IsDocumentLoaded)
						{
							int pageIndex = templateObject.TableProperties.Start.PageIndex == -2 ? pdfViewer.PageCount - 1 : templateObject.TableProperties.Start.PageIndex; // -2: Last page.

							if (pageIndex != pdfViewer.CurrentPageIndex && pageIndex < pdfViewer.PageCount)
							{
								pdfViewer.CurrentPageIndex = pageIndex;
							}
							pdfViewer.ActiveSelectionIndex = Array.FindIndex(pdfViewer.GetSelectionAndUserData(), d => object.ReferenceEquals(templateObject, d.UserData));
						}
					}
				}
				else
				{
					// Objects that are neither fields nor tables have no area on the page, so any
					// highlight is cleared.
					pdfViewer.ActiveSelectionIndex = -1;
				}
				ShowObjectDetails(templateObject);
			}
			else
			{
				ShowObjectDetails(null);
			}

			// Discarding the cached detection candidates makes the next cycle run a fresh
			// detection for the newly selected object, starting at the first candidate.
			CellValues = null;
			ActiveRowIndex = -1;
		}

		private void OnObjectListKeyDown(object sender, KeyEventArgs e)
		{
			Keys key = e.KeyData;
			// Only the bare Delete key is handled; with any modifier held, KeyData differs and the
			// key passes through.
			if (key == Keys.Delete)
			{
				DeleteSelectedObject();
				e.Handled = true;
			}
		}

		private void ShowOptionsDialog(object sender, EventArgs e)
		{
			using (OptionsDialog optionsDialog = new OptionsDialog())
			{
				optionsDialog.ShowDialog();
			}
		}

		/// <summary>
		/// Intercepts key-down messages for the whole form so that viewer shortcuts work regardless
		/// of which child control has focus.
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			const int WM_KEYDOWN = 0x100;
			if (m.Msg == WM_KEYDOWN)
			{
				bool isCtrlKeyDown = (ModifierKeys & Keys.Control) == Keys.Control;
				bool isAltKeyDown = (ModifierKeys & Keys.Alt) == Keys.Alt;
				bool isShiftKeyDown = (ModifierKeys & Keys.Shift) == Keys.Shift;

				// Keys aimed at the text-entry controls go straight to default handling, so
				// arrows, Home, End and the numeric keys keep their editing meaning there.
				if (m.HWnd == TextEditor.Handle || m.HWnd == tableJsonBox.Handle ||
					m.HWnd == FilterBox.Handle || m.HWnd == InputBox.Handle || m.HWnd == dateFormatComboBox.Handle)
				{
					return base.ProcessKeyPreview(ref m);
				}
				else if (m.WParam.ToInt32() == 34 || m.WParam.ToInt32() == 39) // PageDown or Right
				{
					// Paging and zoom need Ctrl alone; first and last page need Ctrl+Shift. Any
					// other modifier mix falls through to default handling.
					if (isCtrlKeyDown && !isAltKeyDown && !isShiftKeyDown)
					{
						pdfViewer.NextPage();
						return true;
					}
				}
				else if (m.WParam.ToInt32() == 35) // End
				{
					if (isCtrlKeyDown && !isAltKeyDown && isShiftKeyDown)
					{
						pdfViewer.LastPage();
						return true;
					}
				}
				else if (m.WParam.ToInt32() == 33 || m.WParam.ToInt32() == 37) // PageUp or Left
				{
					if (isCtrlKeyDown && !isAltKeyDown && !isShiftKeyDown)
					{
						pdfViewer.PrevPage();
						return true;
					}
				}
				else if (m.WParam.ToInt32() == 36) // Home
				{
					if (isCtrlKeyDown && !isAltKeyDown && isShiftKeyDown)
					{
						pdfViewer.FirstPage();
						return true;
					}
				}
				else if (m.WParam.ToInt32() == 107) // Num +
				{
					if (isCtrlKeyDown && !isAltKeyDown && !isShiftKeyDown)
					{
						pdfViewer.ZoomIn();
						return true;
					}
				}
				else if (m.WParam.ToInt32() == 109) // Num -
				{
					if (isCtrlKeyDown && !isAltKeyDown && !isShiftKeyDown)
					{
						pdfViewer.ZoomOut();
						return true;
					}
				}
				else if (m.WParam.ToInt32() == 96) // Num 0
				{
					if (isCtrlKeyDown && !isAltKeyDown && !isShiftKeyDown)
					{
						// Ctrl+Num 0 resets the zoom to 100 percent.
						pdfViewer.Scale = 100;
						return true;
					}
				}
			}
			// Returning true from any branch above consumes the key; every other message gets the
			// default preview.
			return base.ProcessKeyPreview(ref m);
		}

		private void EditTemplateOptions(object sender, EventArgs e)
		{
			using (TemplateEditorForm formOptions = new TemplateEditorForm(template))
			{
				if (formOptions.ShowDialog() == DialogResult.OK)
				{
					// The template is only marked as modified when the dialog is confirmed with
					// OK.
					IsDirty = true;
				}
			}
		}

		private void OnPanelPaint(object sender, PaintEventArgs e)
		{
		}

		private void OnAutodetectClick(object sender, EventArgs e)
		{
			// Detection needs a loaded test document, so the user is told to open one first.
			if (string.IsNullOrEmpty(DocumentPath))
			{
				MessageBox.Show(Messages.OpenTestDocument, Application.ProductName);
				return;
			}
			Cursor = Cursors.WaitCursor;
			UseWaitCursor = true;
			try
			{
				// The list is rebuilt and the details cleared afterwards so the newly added
				// objects appear and no stale object stays shown.
				AutodetectStandardFields();
				RefreshObjectList();
				ShowObjectDetails(null);
			}
			finally
			{
				Cursor = Cursors.Default;
				UseWaitCursor = false;
			}
		}

		/// <summary>
		/// Each call puts the next detected expression and data type into the selected field,
		/// wrapping around; detection itself runs only on the first call after a selection change.
		/// </summary>
		private void CycleFieldExpression()
		{
			TemplateObject templateObject = (TemplateObject)objectListBox.SelectedItem;
			// Autodetect - use coordinates.
			RectangleF rectangleF = GetObjectBounds(templateObject);
			string ocrLanguage = "eng";
			if (template.Options != null && !string.IsNullOrEmpty(template.Options.OcrLanguage))
			{
				ocrLanguage = template.Options.OcrLanguage;
			}

			if (CellValues == null)
			{
				// Autodetect - search.
				this.Cursor = Cursors.WaitCursor;
				this.UseWaitCursor = true;
				try
				{
					// Candidates are stored as rows in which element 0 is the expression and
					// element 1 is the data type.
					CellValues = Helpers.AutodetectFieldExpression(DocumentPath, templateObject.FieldProperties.PageIndex, rectangleF, template.Culture, null, ocrLanguage, StatusMessage);
				}
				catch (Exception exception)
				{
					MessageBox.Show(exception.Message, Application.ProductName);
					// On failure CellValues stays null, so the next call retries detection.
					return;
				}
				finally
				{
					this.Cursor = Cursors.Default;
					this.UseWaitCursor = false;
				}
			}
			// Display.
			if (CellValues.Length > 0)
			{
				// Starting from ActiveRowIndex -1 the first call shows row 0; with 3 candidates
				// and ActiveRowIndex 2, index 3 wraps back to 0.
				int index = ActiveRowIndex + 1;
				if (index >= CellValues.Length)
				{
					index = 0;
				}
				templateObject.FieldProperties.Expression = CellValues[index][0];
				templateObject.FieldProperties.DataType = CellValues[index][1];
				ActiveRowIndex = index;
				ShowObjectDetails(templateObject);
			}
			else
			{
				// With no candidates, a tooltip is shown near the input box for 3000 ms instead of
				// changing the field.
				Point p = MainLayout.PointToScreen(new Point(InputBox.Right - 30, InputBox.Bottom + 30));
				ToolTipHelper.Show(Messages.ExpressionNotDetected, this, this.PointToClient(p), 3000);
			}
		}

		/// <summary>
		/// Runs full-page detection, adds every found object to the template under a unique name,
		/// and puts boxes on the viewer for those that have a rectangle.
		/// </summary>
		private void AutodetectStandardFields()
		{
			// Autodetect - full-page.
			string ocrLanguage = "eng";
			if (template.Options != null && !string.IsNullOrEmpty(template.Options.OcrLanguage))
			{
				ocrLanguage = template.Options.OcrLanguage;
			}
			TemplateObject[] objects = null;
			List<TemplateObject> objectsWithMacroArea = new List<TemplateObject>();
			this.Cursor = Cursors.WaitCursor;
			this.UseWaitCursor = true;
			try
			{
				objects = Helpers.AutodetectStandardFields(DocumentPath, template.Culture, null, ocrLanguage, StatusMessage);
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message, Application.ProductName);
				// If detection throws, nothing is added and no summary is shown.
				return;
			}
			finally
			{
				this.Cursor = Cursors.Default;
				this.UseWaitCursor = false;
			}

			// Build set of matches.
			foreach (TemplateObject o in objects)
			{
				// Names are made unique before each object is added, so the check also covers
				// objects added earlier in this loop.
				o.Name = CreateUniqueName(o.Name);
				template.Objects.Add(o);
				if (o.FieldProperties.Rectangle != null)
				{
					objectsWithMacroArea.Add(o);
				}
				// The template becomes dirty only when at least one object was detected.
				IsDirty = true;
			}

			// Add boxes on the document viewer.
			if (objectsWithMacroArea.Count > 0)
			{
				List<SelectionData> selections = new List<SelectionData>();
				foreach (TemplateObject o in objectsWithMacroArea)
				{
					selections.Add(new SelectionData(ToRectangle(o.FieldProperties.Rectangle), o));
				}
				// All new boxes go to the viewer in a single call, each carrying its object as
				// user data so selecting an object can find its box again.
				pdfViewer.AddSelectionAndUserData(selections);
			}

			// Report.
			if (objects.Length == 0)
			{
				MessageBox.Show(Messages.NoZoneDetected, Application.ProductName);
			}
			else
			{
				MessageBox.Show(string.Format(Messages.NZonesDetected, objects.Length), Application.ProductName);
			}
		}

		/// <summary>
		/// Returns the culture named by key when it is a specific (non-neutral) culture; an empty
		/// key, an unknown name or a neutral culture falls back to the fixed "eng" lookup.
		/// </summary>
		private CultureInfo GetCultureOrDefault(string key)
		{
			CultureInfo rvalue = null;
			// The do/while(false) block only gives break a way to skip the fallback assignment.
			do
			{
				if (!string.IsNullOrEmpty(key))
				{
					try
					{
						rvalue = CultureInfo.GetCultureInfo(key);
					}
					catch
					{
					}
				}
				if (rvalue != null && !rvalue.IsNeutralCulture)
				{
					break;
				}
				rvalue = CultureInfo.GetCultureInfo("eng");
			}
			while (false);
			return rvalue;
		}

		private void OnSaveTemplateClick(object sender, EventArgs e)
		{
			// The output format follows the template file's extension: one extension gives JSON
			// and anything else, including no path at all, gives YAML.
			var format = !string.IsNullOrEmpty(TemplatePath) && Path.GetExtension(TemplatePath).ToLower() == StringDecoder.Decode("", 60314) ? OutputFormat.JSON : OutputFormat.YAML;

			// The whole template is shown as text; on OK, the edited text replaces the current
			// template object.
			using (TextEditDialog formNew = new TextEditDialog(this, Messages.NewTemplate, SerializeTemplate(format), false))
			{
				if (formNew.ShowDialog() == DialogResult.OK)
				{
					// Viewer boxes are cleared before parsing so RefreshSelections can rebuild
					// them from the new template's objects.
					pdfViewer.ClearSelection();
					try
					{
						template = ParseTemplate(formNew.EditedText, Path.GetFileName(TemplatePath));
						IsDirty = true;
						HasChanges = false;
						RefreshTemplateName();
						RefreshObjectList();
						ShowObjectDetails(null);
						RefreshSelections();
					}
					catch (Exception ex)
					{
						// When parsing throws, the existing template object is kept and the error
						// is reported.
						MessageBox.Show(Messages.TemplateLoadFailed + ex.Message, Application.ProductName);
					}
				}
			}
		}

		private void OpenHelpLink(object sender, EventArgs e)
		{
			var psi = new ProcessStartInfo();
			psi.FileName = "https://bytescout.com/documentation/index.html";
			// UseShellExecute lets the system's default handler open the address.
			psi.UseShellExecute = true;
			try
			{
				Process.Start(psi);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Application.ProductName);
			}
		}

		private void OpenWebsite(object sender, EventArgs e)
		{
			var psi = new ProcessStartInfo();
			psi.FileName = "https://bytescout.com/support/index.html";
			psi.UseShellExecute = true;
			try
			{
				Process.Start(psi);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Application.ProductName);
			}
		}

		private void ShowAboutDialog(object sender, EventArgs e)
		{
			using (StartupOptionsForm formAbout = new StartupOptionsForm())
			{
				formAbout.ShowDialog();
			}
		}

		/// <summary>
		/// Tests only the selected object by wrapping it in a temporary template that shares the
		/// real template's culture and options.
		/// </summary>
		private void OnTestTemplateClick(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(DocumentPath))
			{
				MessageBox.Show(Messages.OpenTestDocument, Application.ProductName);
				return;
			}
			if (objectListBox.SelectedIndex == -1)
			{
				return;
			}
			TemplateObject selectedTemplateObject = (TemplateObject)objectListBox.SelectedItem;
			Template tmp = new Template
			{
				Culture = template.Culture,
				Options = template.Options
			};
			if (template.TemplateMacros != null && template.TemplateMacros.Count > 0)
			{
				// Macros are copied into a new OrderedDictionary, keeping their order, so the
				// temporary template does not share the original dictionary.
				tmp.TemplateMacros = new OrderedDictionary();
				foreach (DictionaryEntry entry in template.TemplateMacros)
				{
					tmp.TemplateMacros.Add(entry.Key, entry.Value);
				}
			}
			tmp.Objects.Add(selectedTemplateObject);
			// The one-object template is serialized to JSON, which is the form the table-results
			// view receives.
			string templateStringForSelectedItem = Template.SaveToString(tmp, OutputFormat.JSON);
			if (selectedTemplateObject.ObjectType == TemplateObjectType.table)
			{
				// Any previously embedded form is disposed first; its close handler is detached
				// beforehand so that disposing it does not run the handler that hides the panel.
				if (splitContainer.Panel2.Controls.Count > 0)
				{
					Form form = (Form)splitContainer.Panel2.Controls[0];
					form.FormClosed -= new FormClosedEventHandler(HideSplitPanelOnFormClosed);
					form.Dispose();
				}
				ParseResultsForm formTableTest = new ParseResultsForm(this, selectedTemplateObject.Name, templateStringForSelectedItem, DocumentPath);

				// A non-top-level form can be hosted as a child control filling the panel; closing
				// it runs the handler that hides the panel again.
				formTableTest.TopLevel = false;
				formTableTest.Dock = DockStyle.Fill;
				formTableTest.FormClosed += new FormClosedEventHandler(HideSplitPanelOnFormClosed);
				formTableTest.Visible = true;
				splitContainer.Panel2.Controls.Add(formTableTest);
				splitContainer.Panel2Collapsed = false;
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				string s = string.Empty;

				this.Cursor = Cursors.WaitCursor;
				this.UseWaitCursor = true;
				TextEditor.Text = string.Empty;
				try
				{
					ParsingResult[] testResults = Helpers.TestTemplate(tmp, DocumentPath, StatusMessage, null, out _, out var lastStatusText);
					if (!string.IsNullOrEmpty(lastStatusText))
					{
						sb.AppendLine(lastStatusText);
					}
					// A single result shows just its value; several results are listed one per
					// line as name, separator, value.
					if (testResults != null && testResults[0].Fields != null && testResults[0].Objects.Count > 0)
					{
						if (testResults[0].Objects.Count == 1)
						{
							s = Convert.ToString(((ResultField)testResults[0].Objects[0]).Value, CultureInfo.InvariantCulture);
						}
						else
						{
							StringBuilder values = new StringBuilder();
							for (int i = 0; i < testResults[0].Objects.Count; i++)
							{
								ResultField field = (ResultField)testResults[0].Objects[i];
								values.Append(Convert.ToString(field.Name, CultureInfo.InvariantCulture));
								values.Append(StringDecoder.Decode("", 61683));
								values.AppendLine(Convert.ToString(field.Value, CultureInfo.InvariantCulture));
							}
							s = values.ToString();
						}
					}
				}
				catch (Exception exception)
				{
					// A regex timeout surfaces as the inner exception and gets its own message;
					// other errors show their own text.
					sb.AppendLine((exception.InnerException is RegexMatchTimeoutException) ? Messages.ExpressionTimedOut : exception.Message);
				}
				finally
				{
					this.Cursor = Cursors.Default;
					this.UseWaitCursor = false;
				}
				// A parsed value takes precedence over status or error text; error text is shown
				// in dark red.
				if (!string.IsNullOrEmpty(s))
				{
					TextEditor.ForeColor = SystemColors.WindowText;
					TextEditor.Text = s;
				}
				else if (sb.Length > 0)
				{
					TextEditor.ForeColor = Color.DarkRed;
					TextEditor.Text = sb.ToString();
				}
				ThumbnailPanel.Visible = true;
			}
		}

		/// <summary>
		/// Embeds a preview of the whole template in the second panel, passing both its JSON and
		/// YAML forms together with the test document.
		/// </summary>
		private void OpenPreviewPanel(object sender, EventArgs e)
		{
			// Unlike the other actions this checks only for null, so an empty path still proceeds.
			if (DocumentPath == null)
			{
				MessageBox.Show(Messages.OpenTestFormDocument, Application.ProductName);
				return;
			}
			// Replaces any embedded form in the same way as the table test, detaching the close
			// handler before disposal.
			if (splitContainer.Panel2.Controls.Count > 0)
			{
				Form form = (Form)splitContainer.Panel2.Controls[0];
				form.FormClosed -= new FormClosedEventHandler(HideSplitPanelOnFormClosed);
				form.Dispose();
			}
			ResultsForm formTesting = new ResultsForm(this, SerializeTemplate(OutputFormat.JSON), SerializeTemplate(OutputFormat.YAML), DocumentPath);

			formTesting.TopLevel = false;
			formTesting.Dock = DockStyle.Fill;
			formTesting.FormClosed += new FormClosedEventHandler(HideSplitPanelOnFormClosed);
			formTesting.Visible = true;
			splitContainer.Panel2.Controls.Add(formTesting);
			splitContainer.Panel2Collapsed = false;
		}
	}
