/*
 * Holds DataValidation entries in an ArrayList, read back by position, together with a flag and
 * two uint offsets that the list only stores and returns.
 */
using System.Collections;
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;



class DataValidationList{private System.Collections.ArrayList items=new System.Collections.ArrayList();
 
 public DataValidation this[int index]{get{return(DataValidation)items[index];}}

 /// <summary>
 /// Add returns the zero-based position the item took, which equals Count before the call.
 /// </summary>
 public int Count{get{return(items.Count);}}public int Add(DataValidation item){return(items.Add(item));}

     internal bool Flagged{get{return this.flagged;}set{this.flagged=value;}}

     internal  uint FirstOffset{get{return this.firstOffset;}set{this.firstOffset=value;}}

     internal  uint SecondOffset{get{return this.secondOffset;}set{this.secondOffset=value;}}

     private bool flagged;

     private uint firstOffset;

     private uint secondOffset;

}
