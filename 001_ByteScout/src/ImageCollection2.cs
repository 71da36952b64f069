/*
 * Keeps a list of Image objects without repeats, where Add returns the position of an image
 * already held or appends it and returns its new position.
 */
using System.Drawing;
using System.Collections;
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;


class ImageCollection2{private System.Collections.ArrayList images=new System.Collections.ArrayList();

 public System.Drawing.Image this[int index]{get{return(System.Drawing.Image)images[index];}}

 /// <summary>
 /// Items hands out the list itself, so additions made through it skip the repeat check.
 /// </summary>
 public System.Collections.ArrayList Items{get{return images;}}

 public int Count{get{return(images.Count);}}

 public int Add(System.Drawing.Image item){int fromlist=IndexOf(item);

   int ndx=-1;

   if (fromlist==-1) ndx=images.Add(item);else ndx=fromlist;

   return ndx;}

     /// <summary>
     /// Matching compares only GetHashCode values, returning the first position with an equal hash
     /// or -1.
     /// </summary>
     public int IndexOf(System.Drawing.Image image){for(int i=0;i<images.Count;i++)

   if(((System.Drawing.Image)images[i]).GetHashCode()==image.GetHashCode())return i;

   return-1;}}
