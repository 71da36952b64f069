   using System;
   
   using System.Runtime.InteropServices;
   using System.Drawing;
   using System.Drawing.Imaging;

	using System.Collections.Generic;

   internal class FontChecks
   {

      public static bool VerifyRuntimeSupport()
      {
         bool dll_successful;
         string test_name = StringTable.bdnr(274610);
         dll_successful = TryApplyOption(test_name);

         // This check passes only if the engine refuses the first option and accepts the second.
         // Success on the first option counts as a failure.
         if (true == dll_successful)
         {
            return false;
         }

         test_name = StringTable.bdnr(274566);
         dll_successful = TryApplyOption(test_name);

         return dll_successful;
      }

      public static bool TryLoadFaceList()
      {
         bool dll_successful;

         FontNative.FaceInfo[] script_items;
         dll_successful = TryEnumerateFaces(out script_items);

         return dll_successful;
      }


      public static bool ValidateGlyphTable()
      {
         bool dll_successful;

         string test_name = StringTable.bdnr(274665);
         bool to_bidi_reorder = false;

         FontNative.RunInfo[] script_state_buffer;
         dll_successful = TryLoadRuns(test_name, out script_state_buffer, to_bidi_reorder);

         if (false == dll_successful)
         {

            return false;
         }

         int buffer_size = script_state_buffer.Length;
         // Four entries means three runs plus the closing entry. The runs start at 0, 6 and 14,
         // and the text ends at 15. Only the run starting at 6 is right-to-left.
         int expected_script_state_count = 4;

         if (buffer_size != expected_script_state_count)
         {
            return false;
         }

         int script_state_char_pos_0 = script_state_buffer[0].CharPosition;

         if (0 != script_state_char_pos_0)
         {
            return false;
         }

         bool script_state_fRTL_0_ok = script_state_buffer[0].Analysis.IsRightToLeft;

         if (false != script_state_fRTL_0_ok)
         {
            return false;
         }

         bool script_state_fRTL_1_ok = script_state_buffer[1].Analysis.IsRightToLeft;

         if (6 != script_state_buffer[1].CharPosition || false == script_state_fRTL_1_ok)
         {
            return false;
         }

         bool script_state_fRTL_2_ok = script_state_buffer[2].Analysis.IsRightToLeft;

         if (14 != script_state_buffer[2].CharPosition || false != script_state_fRTL_2_ok)
         {
            return false;
         }

         bool script_state_fRTL_3_ok = script_state_buffer[3].Analysis.IsRightToLeft;

         if (15 != script_state_buffer[3].CharPosition || false != script_state_fRTL_3_ok)
         {
            return false;
         }


         FontNative.FaceInfo[] script_items;
         dll_successful = TryEnumerateFaces(out script_items);

         if (false == dll_successful)
         {
            return false;
         }

         // A run's Script is used as an index into the face list, so it must be below the number of
         // faces returned.
         var script_item_property = script_items[script_state_buffer[1].Analysis.Script].LanguageId;

         return true;
      }

      public static bool CheckOrderMapping()
      {
         bool dll_successful;

         string test_name = StringTable.bdnr(274673);
         bool to_bidi_reorder = false;

         FontNative.RunInfo[] script_state_buffer;
         dll_successful = TryLoadRuns(test_name, out script_state_buffer, to_bidi_reorder);

         if (false == dll_successful)
         {
            return false;
         }

         int[] actual_indices;
         int[] actual_levels;
         dll_successful = TryBuildReorderMaps(test_name, script_state_buffer, out actual_indices, out actual_levels);

         if (false == dll_successful)
         {
            return false;
         }


         // Expected result: the second and third runs swap places, and the levels array gets the
         // same values.
         int[] levels = {0, 2, 1, 3, 4};
         int[] indices = {0, 2, 1, 3, 4};

         // The maps have one entry per element of the run array, closing entry included, so this
         // loop covers the same length as both expected arrays.
         for (int i = 0; i < script_state_buffer.Length; ++i)
         {
            if (actual_indices[i] != indices[i])
               return false;
            if (actual_levels[i] != levels[i])
               return false;

         }


         return true;
      }

      public static bool TryGetDefaultMetrics()
      {
         bool dll_successful;

         System.Drawing.Font device_font = new Font(StringTable.bdnr(274647), 16);

         FontNative.FontMetrics script_cache;
         dll_successful = TryGetFontData(device_font, out script_cache);

         if (false == dll_successful)
         {
            return false;
         }

         return true;
      }

      public static bool CheckFontMetrics()
      {
         bool dll_successful;

         System.Drawing.Font device_font = new Font(StringTable.bdnr(274478), 16);

         FontNative.FontMetrics script_cache;
         dll_successful = TryGetFontData(device_font, out script_cache);

         if (false == dll_successful)
         {
            return false;
         }

         string test_name = StringTable.bdnr(274495);

         dll_successful = TryMeasureText(test_name, device_font, script_cache);

         if (false == dll_successful)
         {
            return false;
         }

         return true;
      }

      public static bool TryBuildGlyphRuns()
      {
         bool dll_successful;

         string test_name = StringTable.bdnr(274440);
         bool to_bidi_reorder = false;

         FontNative.RunInfo[] script_state_buffer;
         dll_successful = TryLoadRuns(test_name, out script_state_buffer, to_bidi_reorder);

         if (false == dll_successful)
         {
            return false;
         }

         System.Drawing.Font device_font = new Font(StringTable.bdnr(274432), 16);

         List<ushort[]> glyph_indices;
         List<int> glyph_counts;
         List<FontNative.GlyphInfo[]> script_visattr_buffer;
         dll_successful = TryShapeRuns(test_name, device_font, script_state_buffer, out glyph_indices, out glyph_counts, out script_visattr_buffer);

         if (false == dll_successful)
         {
            return false;
         }

         return true;
      }

      public static bool RenderText(string to_target_directory)
      {
         bool dll_successful;
       
         string test_name = StringTable.bdnr(274449);
         bool to_bidi_reorder = true;

         FontNative.RunInfo[] script_state_buffer;
         dll_successful = TryLoadRuns(test_name, out script_state_buffer, to_bidi_reorder);

         if (false == dll_successful)
         {
            return false;
         }


         System.Drawing.Font device_font = new Font(StringTable.bdnr(274559), 16, FontStyle.Italic);

         List<ushort[]> glyph_indices;
         List<int> glyph_counts;
         List<FontNative.GlyphInfo[]> script_visattr_buffer;
         dll_successful = TryShapeRuns(test_name, device_font, script_state_buffer, out glyph_indices, out glyph_counts, out script_visattr_buffer);

         if (false == dll_successful)
         {
            return false;
         }


         List<int[]> item_advances;
         List<FontNative.ClusterInfo[]> item_offsets;
         List<FontNative.LayoutInfo> item_abd;
         dll_successful = TryPrepareGlyphs(device_font, script_state_buffer, glyph_indices, glyph_counts, script_visattr_buffer, out item_advances, out item_offsets, out item_abd);

         if (false == dll_successful)
         {
            return false;
         }

         FontNative.FontMetrics script_cache;
         dll_successful = TryGetFontData(device_font, out script_cache);

         if (false == dll_successful)
         {
            return false;
         }

         List<int> item_gdi_widths = new List<int>(script_visattr_buffer.Count);
         List<int> item_space_widths = new List<int>(script_visattr_buffer.Count);

         for (int item_index = 0; item_index < script_visattr_buffer.Count; item_index++)
         {
            // Each item is given a fixed target width of 10. Its space width is KashidaWidth from the
            // metrics read for the same font.
            item_gdi_widths.Add(10);
            item_space_widths.Add(script_cache.KashidaWidth);

         }

         List<int[]> text_justified_offsets;
         dll_successful = TryLayoutLines(script_visattr_buffer, item_advances, glyph_counts, item_gdi_widths, item_space_widths, out text_justified_offsets);

         if (false == dll_successful)
         {
            return false;
         }


         FontNative.ItemInfo[] tab_def_buffer;
         // Clusters are read for the whole text using the analysis of the first run only.
         dll_successful = TryGetClusters(test_name, test_name.Length, script_state_buffer[0].Analysis, out tab_def_buffer);

         if (false == dll_successful)
         {
            return false;
         }

         List<int> x_start = new List<int>();
         List<int> y_start = new List<int>();


         int x_draw = 30;
         int y_draw = 30;

         // Every item gets the same starting point (30, 30), so the items are drawn on top of one
         // another.
         for (int item_index = 0; item_index < script_visattr_buffer.Count; item_index++)
         {
            x_start.Add(x_draw);
            y_start.Add(y_draw);
         }


         List<FontNative.ShapeParams> script_items = new List<FontNative.ShapeParams>();
         // The closing entry is left out, so this list has one entry per drawn item.
         for (int i = 0; i < script_state_buffer.Length - 1; i++)
            script_items.Add(script_state_buffer[i].Analysis);

         NativeGdi.DrawContext empty_clip_rect = default(NativeGdi.DrawContext);


         // The empty clip rectangle passed here is replaced inside TryRenderBitmap by the full 500
         // by 400 bitmap area.
         dll_successful = TryRenderBitmap(to_target_directory, device_font, x_start, y_start, 0, empty_clip_rect, script_items, null, 0, glyph_indices, glyph_counts, item_advances, text_justified_offsets, item_offsets);

         if (false == dll_successful)
         {
            return false;
         }

         return true;
      }


      public static bool TryMeasureText(string test_name, System.Drawing.Font device_font, FontNative.FontMetrics script_cache)
      {
         if (null == device_font)
         {
            return false;
         }

         uint Retval = 0;
         System.IntPtr device_font_handle = device_font.ToHfont();
         System.IntPtr dc_handle = System.IntPtr.Zero;
         System.IntPtr font_handle = System.IntPtr.Zero;
         System.IntPtr old_font = System.IntPtr.Zero;
         System.IntPtr new_font_handle = System.IntPtr.Zero;
         ushort[] switching_glyph_buffer = new ushort[test_name.Length];

         // Any result other than the 0x8000000A status ends the loop after the first call. That
         // status triggers one context setup and then a retry.
         for (int tries = 1000; tries > 0; --tries)
         {
            try
            {
               Retval = 0;

               
               // The first call goes out with a null context, and later calls use the context
               // created in the handler below.
               Retval = FontNative.ScriptGetCMap(new_font_handle, ref font_handle, test_name, test_name.Length, 0u, switching_glyph_buffer);


               if (Retval != 0u)
               {
                  if (Retval == 0x8000000A)
                  {
                     throw new System.ArgumentException();
                  }
                  else if (Retval == 0x80070006)
                  {
                     throw new System.Exception();
                  }
                  else if (Retval == 0x00000001)
                  {

                     throw new System.Exception();
                  }
               }
            }
            catch (System.ArgumentException)
            {
               dc_handle = NativeGdi.GetDC(System.IntPtr.Zero);
               new_font_handle = NativeGdi.CreateCompatibleDC(dc_handle);
               old_font = NativeGdi.SelectObject(new_font_handle, device_font_handle);
               continue;
            }
            catch (System.Exception e)
            {
               System.Console.WriteLine(e.Message);
            }
            break;
         }

         // The old font is restored only if a selection happened. The context and font handles are
         // then passed to their release calls whether or not they were created.
         if (old_font != System.IntPtr.Zero)
            NativeGdi.SelectObject(new_font_handle, old_font);
         NativeGdi.ReleaseDC(System.IntPtr.Zero, new_font_handle);

         NativeGdi.ReleaseDC(System.IntPtr.Zero, dc_handle);

         NativeGdi.DeleteObject(device_font_handle);


         // Only a status of 0 counts as success. Statuses that are not mapped to an exception also
         // end the loop and make the result false.
         return (0 == Retval);
      }

      public static bool TryEnumerateFaces(out FontNative.FaceInfo[] script_items)
      {
         script_items = null;
         uint Retval = 0;
         try
         {
            IntPtr pScriptItemBuffer = System.IntPtr.Zero;
            int iNumberOfScriptItems = 0;

            Retval = FontNative.ScriptGetProperties(ref pScriptItemBuffer, ref iNumberOfScriptItems);
            if (0 != Retval) throw new Exception();


            // The engine returns an array of pointers, and each is copied out as a FaceInfo. If
            // the call fails, script_items stays null.
            IntPtr[] scriptItempointers = new IntPtr[iNumberOfScriptItems];

            System.Runtime.InteropServices.Marshal.Copy(pScriptItemBuffer, scriptItempointers, 0, iNumberOfScriptItems);


            script_items = new FontNative.FaceInfo[iNumberOfScriptItems];
            for (int i = 0; i < iNumberOfScriptItems; i++)
            {
               FontNative.FaceInfo result = (FontNative.FaceInfo)(System.Runtime.InteropServices.Marshal.PtrToStructure(scriptItempointers[i], typeof(FontNative.FaceInfo)));


               script_items[i] = result;
            }

         }
         catch (System.Exception e)
         {
            System.Console.WriteLine(e.Message);
         }

         return (0 == Retval);
      }

      public static bool TryApplyOption(string test_name)
      {
         uint Retval = 0;

         try
         {
            Retval = FontNative.ScriptIsComplex(test_name, test_name.Length, 1u);
            if (Retval != 0)
            {
               // Status 1 is not logged, but it still makes the result false, because only 0
               // counts as success.
               if (Retval != 1) throw new Exception();
            }
         }
         catch (System.Exception e)
         {
            System.Console.WriteLine(e.Message);
         }


         return (0 == Retval);
      }

      public static bool TryShapeRuns(string test_name, System.Drawing.Font device_font, FontNative.RunInfo[] script_state_buffer, out List<ushort[]> glyph_indices_buffer , out List<int> glyph_counts, out List<FontNative.GlyphInfo[]> script_visattr_buffer)
      {
         glyph_indices_buffer = new List<ushort[]>();
         glyph_counts = new List<int>();
         script_visattr_buffer = new List<FontNative.GlyphInfo[]>();

         if (null == device_font)
         {
            return false;
         }

         bool item_get_glyphs_successful = false;
         IntPtr font_handle = device_font.ToHfont();
         IntPtr dc_handle = System.IntPtr.Zero;

         int index;
         // The closing entry of the run array is not an item, so the loop stops one short of
         // Length.
         for (index = 0; index < script_state_buffer.Length - 1; index++)
         {
            int script_item_text_length = (script_state_buffer[index + 1].CharPosition - script_state_buffer[index].CharPosition);

            ushort[] glyph_indices;
            ushort[] log_clust;
            FontNative.GlyphInfo[] visattr;
            item_get_glyphs_successful = TryShapeItem(test_name.Substring(script_state_buffer[index].CharPosition, script_item_text_length), script_item_text_length, ref font_handle, ref dc_handle, script_state_buffer[index].Analysis, out glyph_indices, out log_clust, out visattr);

            // Failed items are skipped. The output lists then hold only successful items, so their
            // indices match run indices only when every item succeeds.
            if (true == item_get_glyphs_successful)
            {
               glyph_indices_buffer.Add(glyph_indices);
               glyph_counts.Add(glyph_indices.Length);
               script_visattr_buffer.Add(visattr);

            }

         }
         
         // The handle made by ToHfont above is passed to DeleteObject once all items are shaped.
         NativeGdi.DeleteObject(font_handle);

         // The result reflects only the last item shaped. An earlier failure followed by a success
         // still returns true.
         return item_get_glyphs_successful;
      }

      private static bool TryShapeItem(string text, int item_len, ref IntPtr font_handle, ref IntPtr dc_handle, FontNative.ShapeParams string_in_item_info, out ushort[] glyph_indices, out ushort[] log_clust, out FontNative.GlyphInfo[] visattr_buffer)
      {
         // The first glyph buffer allows 1.5 glyphs per character plus 16, so a 10-character item
         // starts with 31 slots.
         int buff_size = item_len * 3 / 2 + 16;

         glyph_indices = new ushort[buff_size];

         visattr_buffer = new FontNative.GlyphInfo[buff_size];

         log_clust = new ushort[item_len];

         IntPtr dcHandle = System.IntPtr.Zero;
         IntPtr attrStateHandle = System.IntPtr.Zero;
         IntPtr old_font = System.IntPtr.Zero;
         uint Retval = 0;

         for (int i = 1000; i > 0; i--)
         {
            try
            {
               int out_glyph_count = 0;
               Retval = 0;

               Retval = FontNative.ScriptShape(attrStateHandle, ref dc_handle, text, item_len, buff_size, ref string_in_item_info, glyph_indices, log_clust, visattr_buffer, ref out_glyph_count);

               if (Retval != 0u)
               {

                  if (Retval == 0x8000000A)
                  {
                     throw new System.ArgumentException();
                  }
                  else if (Retval == 0x8007000e)
                  {
                     throw new System.OutOfMemoryException();
                  }
                  else if (Retval == 0x80040200)
                  {
                     // For this status, Script on the local copy is cleared and shaping is retried.
                     // The caller's run array is not changed, because string_in_item_info is
                     // passed by value to this method.
                     string_in_item_info.Script = 0;
                     continue;
                  }
                  else
                  {
                     throw new Exception();
                  }
               }
               // The glyph buffers are cut down to the glyph count the engine reports, so later
               // steps can use Length as the glyph count. log_clust keeps one entry per character.
               ushort[] shorten_glyphs = new ushort[out_glyph_count];
               Array.Copy(glyph_indices, shorten_glyphs, out_glyph_count);
               glyph_indices = shorten_glyphs;

               ushort[] shorten_log_clust = new ushort[item_len];
               Array.Copy(log_clust, shorten_log_clust, item_len);
               log_clust = shorten_log_clust;

               FontNative.GlyphInfo[] shorten_visattr = new FontNative.GlyphInfo[out_glyph_count];
               Array.Copy(visattr_buffer, shorten_visattr, out_glyph_count);
               visattr_buffer = shorten_visattr;
            }
            catch (System.ArgumentException)
            {
               // The 0x8000000A status is turned into ArgumentException. This catch answers it by
               // creating a device context, selecting the font into it, and retrying, so the first
               // call is always made with null handles.
               dcHandle = NativeGdi.GetDC(System.IntPtr.Zero);
               attrStateHandle = NativeGdi.CreateCompatibleDC(dcHandle);
               old_font = NativeGdi.SelectObject(attrStateHandle, font_handle);
               continue;
            }
            catch (OutOfMemoryException)
            {
               // On the out-of-memory status, only the glyph and visual-attribute buffers double,
               // for example 31 becomes 62. log_clust keeps item_len entries because it is indexed
               // by character, not by glyph.
               buff_size = glyph_indices.Length * 2;
               glyph_indices = new ushort[buff_size];
               visattr_buffer = new FontNative.GlyphInfo[buff_size];
               continue;
            }
            catch (Exception e)
            {
               System.Console.WriteLine(e.Message);
            }
            break;
         }

         // The previously selected font is put back before the context is released, and only if a
         // selection actually happened.
         if (old_font != System.IntPtr.Zero)
            NativeGdi.SelectObject(attrStateHandle, old_font);
         NativeGdi.ReleaseDC(System.IntPtr.Zero, attrStateHandle);

         NativeGdi.ReleaseDC(System.IntPtr.Zero, dcHandle);

         return (0 == Retval);
      }


      public static bool TryPrepareGlyphs(System.Drawing.Font device_font, FontNative.RunInfo[] script_state_buffer, List<ushort[]> glyph_indices_buffer , List<int> glyph_counts, List<FontNative.GlyphInfo[]> script_visattr_buffer, out List<int[]> item_advances, out List<FontNative.ClusterInfo[]> item_offsets, out List<FontNative.LayoutInfo> item_abd)
      {
         item_advances = new List<int[]>();
         item_offsets = new List<FontNative.ClusterInfo[]>();         
         item_abd = new List<FontNative.LayoutInfo>();

         if (null == device_font)
         {
            return false;
         }

         bool item_place_successful = false;
         IntPtr font_handle = device_font.ToHfont();
         IntPtr dc_handle = System.IntPtr.Zero;

         for (int item_index = 0; item_index < script_state_buffer.Length - 1; item_index++)
         {                    
            int[] item_advance;
            FontNative.ClusterInfo[] item_offset;
            FontNative.LayoutInfo abd;
            FontNative.ShapeParams Script = script_state_buffer[item_index].Analysis;

            item_place_successful = TryPlaceItem(ref font_handle, ref dc_handle, glyph_indices_buffer[item_index], glyph_counts[item_index], script_visattr_buffer[item_index], ref Script, out item_advance, out item_offset, out abd);

            if (true == item_place_successful)
            {
               // Placement may change the analysis (LogicalOrder is set at the start of TryPlaceItem), so
               // the updated copy is written back into the run array for use when drawing.
               script_state_buffer[item_index].Analysis = Script;
               item_advances.Add(item_advance);
               item_offsets.Add(item_offset);
               item_abd.Add(abd);
            }

         }

         NativeGdi.DeleteObject(font_handle);

         // As with shaping, only the last item's result is returned.
         return item_place_successful;
      }

      private static bool TryPlaceItem(ref IntPtr font_handle, ref IntPtr dc_handle, ushort[] glyph_ids, int out_glyph_count, FontNative.GlyphInfo[] visattr, ref FontNative.ShapeParams Script, out int[] item_advances, out FontNative.ClusterInfo[] item_offsets, out FontNative.LayoutInfo abd)
      {
         // LogicalOrder is forced to true on the caller's analysis before placement, and the change goes
         // back to the caller through ref.
         Script.LogicalOrder = true;

         item_advances = new int[out_glyph_count];
         item_offsets = new FontNative.ClusterInfo[out_glyph_count];
         abd = default(FontNative.LayoutInfo);

         IntPtr dcHandle = System.IntPtr.Zero;
         IntPtr attrStateHandle = System.IntPtr.Zero;
         IntPtr old_font = System.IntPtr.Zero;
         uint Retval = 0;

         for (int i = 1000; i > 0; i--)
         {
            try
            {
               Retval = 0;

               Retval = FontNative.ScriptPlace(attrStateHandle, ref dc_handle, glyph_ids, out_glyph_count, visattr, ref Script, item_advances, item_offsets, ref abd);

               
               if (Retval != 0u)
               {
                  if (Retval == 0x8000000A)
                  {
                     throw new System.ArgumentException();
                  }
                  else
                  {
                     throw new Exception();
                  }
               }
            }
            catch (System.ArgumentException)
            {
               dcHandle = NativeGdi.GetDC(System.IntPtr.Zero);
               attrStateHandle = NativeGdi.CreateCompatibleDC(dcHandle);
               old_font = NativeGdi.SelectObject(attrStateHandle, font_handle);
               continue;
            }
            catch (Exception e)
            {
               System.Console.WriteLine(e.Message);
            }
            break;
         }

         if (old_font != System.IntPtr.Zero)
            NativeGdi.SelectObject(attrStateHandle, old_font);
         NativeGdi.ReleaseDC(System.IntPtr.Zero, attrStateHandle);

         NativeGdi.ReleaseDC(System.IntPtr.Zero, dcHandle);

         return (0 == Retval);
      }



      public static bool TryLayoutLines(List<FontNative.GlyphInfo[]> script_visattr_buffer , List<int[]> item_advances , List<int> glyph_counts, List<int> item_gdi_widths, List<int> item_space_widths, out List<int[]> item_justified_offsets)
      {
         item_justified_offsets = new List<int[]>();

         bool item_justify_successful = false;
         for (int i = 0; i < script_visattr_buffer.Count; i++)
         {
            int[] item_justified_offset;
            item_justify_successful = TryJustifyItem(script_visattr_buffer[i], item_advances[i], glyph_counts[i], item_gdi_widths[i], item_space_widths[i], out item_justified_offset);

            if (true == item_justify_successful)
            {
               item_justified_offsets.Add(item_justified_offset);

            }

         }
         // The success flag is taken from the last item only, and items that fail are left out of
         // the offsets list.
         return item_justify_successful;
      }

      private static bool TryJustifyItem(FontNative.GlyphInfo[] pVisattr, int[] item_advance, int cGlyphs, int dx, int iSpaceWidth, out int[] pGoffset)
      {
         // pGoffset refers to the same array the engine writes into, so the justified offsets
         // reach the caller even if the call throws.
         int[] out_justified_offset = new int[cGlyphs];
         pGoffset = out_justified_offset;

         uint Retval = 0;
         
         try
         {
            Retval = 0;

            Retval = FontNative.ScriptJustify(pVisattr, item_advance, cGlyphs, dx, iSpaceWidth, pGoffset);

         }
         catch (Exception)
         {
         }

         return (0 == Retval);
      }

      public static bool TryGetClusters(string test_name, int length, FontNative.ShapeParams scriptAnalysis, out FontNative.ItemInfo[] tab_def_buffer)
      {
         FontNative.ItemInfo[] out_ptabdef_buffer = new FontNative.ItemInfo[length];
         tab_def_buffer = out_ptabdef_buffer;

         uint Retval = 0;
         
         try
         {
            Retval = 0;

            Retval = FontNative.ScriptBreak(test_name, length, ref scriptAnalysis, tab_def_buffer);

            if (Retval != 0u)
            {
               // On a failing status the out array is cleared to null, so callers must check the
               // return value before using it.
               tab_def_buffer = null;
            }

         }
         catch (Exception e)
         {
            System.Console.WriteLine(e.Message);
         }

         return (0 == Retval);
      }

      public static bool TryRenderBitmap(string to_target_directory, System.Drawing.Font device_font, List<int> x_start, List<int> y_start, uint dwflags, NativeGdi.DrawContext clip_rect, List<FontNative.ShapeParams> psa, string tab_in, int tab_count, List<ushort[]> glyph_indices_buffer  , List<int> glyph_counts, List<int[]> item_advances, List<int[]> text_justified_offsets  , List<FontNative.ClusterInfo[]> psva)
      {
         bool item_draw_successful = false;

         int width = 500;
         int height = 400;
         Rectangle rect = new Rectangle(0, 0, width, height);
         // The clip_rect parameter is always overwritten, so any value the caller passes is
         // ignored.
         clip_rect = new NativeGdi.DrawContext(rect);

         Bitmap bitmap = null;
         System.Drawing.Graphics graphics = null;
         System.IntPtr dc_handle = System.IntPtr.Zero;

         createBitmap_createGraphicsForClearing(device_font, out bitmap, width, height, out graphics);

         dc_handle = graphics.GetHdc();
         System.IntPtr font_handle = device_font.ToHfont();
         System.IntPtr oldFont = System.IntPtr.Zero;

         
         // The font must be selected into the bitmap's context before drawing. The previous font
         // is put back before ReleaseHdc.
         oldFont = NativeGdi.SelectObject(dc_handle, font_handle);

         // Text color is set to black and background color to yellow. The returned previous colors
         // are converted but not kept.
         ColorTranslator.FromWin32(NativeGdi.SetTextColor(dc_handle, ColorTranslator.ToWin32(Color.Black)));

         ColorTranslator.FromWin32(NativeGdi.SetBkColor(dc_handle, ColorTranslator.ToWin32(Color.Yellow)));

         string text_Render = StringTable.bdnr(274500);

         NativeGdi.DrawContext tab_in_clip_rect = new NativeGdi.DrawContext(rect);
         int interval = 37;
         NativeGdi.DrawText(dc_handle, text_Render, text_Render.Length, ref tab_in_clip_rect, interval);

         IntPtr pSIP = IntPtr.Zero;
         // Drawing goes by psa.Count, so every other list must have at least as many entries. A
         // list shortened by a failed item will throw here.
         for (int script_item_index = 0; script_item_index < psa.Count; script_item_index++)
         {
            item_draw_successful = DrawItem(dc_handle, pSIP, x_start[script_item_index], y_start[script_item_index], dwflags, clip_rect, psa[script_item_index], tab_in, tab_count, glyph_indices_buffer[script_item_index], glyph_counts[script_item_index], item_advances[script_item_index], text_justified_offsets[script_item_index], psva[script_item_index]);
         }

         if (oldFont != System.IntPtr.Zero)
            NativeGdi.SelectObject(dc_handle, oldFont);
         // The HDC has to be released before the bitmap is saved through System.Drawing.
         graphics.ReleaseHdc(dc_handle);

         SaveBitmap(bitmap, graphics, to_target_directory);

         // Only the last item's draw result is returned.
         return item_draw_successful;
      }



      private static void createBitmap_createGraphicsForClearing(Font device_font, out Bitmap outBitmap, int out_width, int out_height, out System.Drawing.Graphics out_graphics)
      {
         int pos_x = 0;
         int pos_y = 0;
         int width = out_width;
         int height = out_height;

         Rectangle rect = new Rectangle(pos_x, pos_y, width, height);

         outBitmap = new Bitmap(out_width, out_height);
         out_graphics = System.Drawing.Graphics.FromImage(outBitmap);

      
         out_graphics.FillRectangle(new System.Drawing.SolidBrush(Color.MediumSeaGreen), rect);


      }

      private static void SaveBitmap(Bitmap outBitmap, System.Drawing.Graphics out_graphics, string dir)
      {
         // The file name is joined to dir by plain concatenation, so any path separator must come
         // from dir or the appended name.
         String fileName = dir + StringTable.bdnr(274525);
         outBitmap.Save(fileName);
      }

   
      private static bool DrawItem(System.IntPtr dc_handle, System.IntPtr pSIP, int x, int y, uint dwflags, NativeGdi.DrawContext clip_rect, FontNative.ShapeParams script_analysis, string tab_in, int tab_count, ushort[] glyph_indices, int cGlyphs, int[] item_advances, int[] text_justified_offsets, FontNative.ClusterInfo[] visattr)
      {
         uint Retval = 0;


         try
         {
            Retval = 0;


            // The position, flags and clip values passed in are not forwarded. The engine gets
            // zeros and nulls for them, and pSIP starts at zero for each item.
            Retval = FontNative.ScriptTextOut(dc_handle, ref pSIP, 0, 0, 0u, System.IntPtr.Zero, ref script_analysis, System.IntPtr.Zero, 0, glyph_indices, cGlyphs, item_advances, text_justified_offsets, visattr);

         }
         catch (Exception)
         {
         }

         return (0 == Retval);
      }

      public static bool TryGetFontData(System.Drawing.Font device_font, out FontNative.FontMetrics script_cache)
      {
         script_cache = default(FontNative.FontMetrics);

         if (null == device_font)
         {
            return false;
         }

         IntPtr font_handle = device_font.ToHfont();
         IntPtr script_cache_handle = System.IntPtr.Zero;
         IntPtr dc_handle = System.IntPtr.Zero;
         IntPtr attrStateHandle = System.IntPtr.Zero;
         IntPtr oldFont = System.IntPtr.Zero;
         uint Retval = 0;
         script_cache = default(FontNative.FontMetrics);
         // The size field is set to the struct's marshalled size before the call, and it stays set
         // across the retry.
         script_cache.Size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(FontNative.FontMetrics));

         // Only two attempts are made: the first with no context, and the second after a context
         // with the font is created in the ArgumentException handler.
         for (int i = 0; i < 2; i++)
         {
            try
            {
               Retval = 0;

               // script_cache_handle is local, so any cache the engine fills in is not kept once
               // this method returns.
               Retval = FontNative.ScriptGetFontProperties(attrStateHandle, ref script_cache_handle, ref script_cache);
               if (Retval != 0u)
               {

                  if (Retval == 0x8000000A)
                  {
                     throw new System.ArgumentException();
                  }
                  else
                  {
                     throw new Exception();
                  }
               }
            }
            catch (System.ArgumentException)
            {
               dc_handle = NativeGdi.GetDC(System.IntPtr.Zero);
               attrStateHandle = NativeGdi.CreateCompatibleDC(dc_handle);
               oldFont = NativeGdi.SelectObject(attrStateHandle, font_handle);
               continue;
            }
            catch (Exception e)
            {
               System.Console.WriteLine(e.Message);
            }
            break;
         }

         if (oldFont != System.IntPtr.Zero)
            NativeGdi.SelectObject(attrStateHandle, oldFont);
         NativeGdi.ReleaseDC(System.IntPtr.Zero, attrStateHandle);

         NativeGdi.ReleaseDC(System.IntPtr.Zero, dc_handle);


         NativeGdi.DeleteObject(font_handle);

         return (0 == Retval);
      }

      public static bool TryBuildReorderMaps(string test_name, FontNative.RunInfo[] script_state_buffer, out int[] output_reordering_indices, out int[] output_reordering_levels)
      {
         // levels is one longer than needed. Only the real runs are filled, and only Length - 1
         // entries are given to the engine.
         byte[] levels = new byte[script_state_buffer.Length];
         for (int state_index = 0; state_index < script_state_buffer.Length - 1; state_index ++)
         {
               levels[state_index] = script_state_buffer[state_index].Analysis.State.BidiLevel;
         }
       
         int[] indices = new int[script_state_buffer.Length - 1];
         int[] output_levels = new int[script_state_buffer.Length - 1];

         uint Retval = 0;

         try
         {
            Retval = 0;

            Retval = FontNative.ScriptLayout(script_state_buffer.Length - 1, levels, indices, output_levels);
            if (Retval != 0)
            {
               throw new System.Exception();
            }
         }
         catch (Exception e)
         {
            System.Console.WriteLine(e.Message);
         }
         
         output_reordering_indices = new int[script_state_buffer.Length];
         Array.Copy(indices, output_reordering_indices, script_state_buffer.Length - 1);
         // The closing entry maps to itself. With five entries, the last index and level are both
         // 4, which is what CheckOrderMapping expects in its last slot.
         output_reordering_indices[script_state_buffer.Length - 1] = script_state_buffer.Length - 1;
         output_reordering_levels = new int[script_state_buffer.Length];
         Array.Copy(output_levels, output_reordering_levels, script_state_buffer.Length - 1);
         output_reordering_levels[script_state_buffer.Length - 1] = script_state_buffer.Length - 1;
       
         return (0 == Retval);
      }

      public static bool TryLoadRuns(string text_to_itemize, out FontNative.RunInfo[] script_state, bool to_bidi_reorder)
      {
         FontNative.RunInfo[] out_script_state_buffer = null;
         script_state = out_script_state_buffer;

         FontNative.ScriptControl script_control = default(FontNative.ScriptControl); // Initializes all bitfields to 0.
         FontNative.ScriptState script_state_input = default(FontNative.ScriptState);
         // BidiLevel is 1 only when bidi reordering is requested. RenderText asks for it, while the
         // run-checking tests pass false.
         script_state_input.BidiLevel = (byte)(to_bidi_reorder ? 1 : 0);

         int cMaxItems = 16;
         uint Retval = 0;

         for (int tries = 1000; tries > 0; --tries)
         {
            
            FontNative.RunInfo[] map_script_itemize_outputs = new FontNative.RunInfo[cMaxItems + 1];
            int number_of_script_itemize_outputs = 0;
            try
            {
               Retval = 0;
               // The engine is told it may fill cMaxItems - 1 items while the buffer holds
               // cMaxItems + 1, so there is always room for the closing entry written after the
               // last run.
               Retval = FontNative.ScriptItemize(text_to_itemize, text_to_itemize.Length, cMaxItems - 1, ref script_control, ref script_state_input, map_script_itemize_outputs, ref number_of_script_itemize_outputs);
               if (Retval != 0)
               {
                  if (Retval == 0x8007000e)
                  {
                     throw new System.OutOfMemoryException();
                  }
                  else
                  {
                     throw new Exception();
                  }
               }
               // The count is raised by one to keep that closing entry, whose CharPosition gives the text
               // length. Later code depends on this: a run's length is the next entry's CharPosition minus
               // its own, and loops stop at Length - 1.
               number_of_script_itemize_outputs++;

               script_state = new FontNative.RunInfo[number_of_script_itemize_outputs];
               Array.Copy(map_script_itemize_outputs, script_state, number_of_script_itemize_outputs);

            }

            catch (System.OutOfMemoryException)
            {
               // When the engine reports the out-of-memory status, the capacity doubles and the
               // call is retried with a new buffer, for example 16, then 32, then 64, up to 1000
               // tries.
               cMaxItems *= 2;
               continue;
            }
            catch (Exception e)
            {
               System.Console.WriteLine(e.Message);
            }

            // Any other result, success or failure, ends the loop. Retval stays as set by the last
            // call, so a failure is still reported to the caller.
            break;

         }


         return (0 == Retval);
      }
  }
