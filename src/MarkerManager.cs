/*
 * Keeps a static map from preview id to grid line, column and bottom position, and finds the ids
 * at the grid's edges. Each edge property scans the map for the first entry found in the wanted
 * column or line, then caches that key. ClearPreviewsInfo drops the map and resets all four caches
 * to -1.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MarkerManager{

	public class PreviewInfo{
		public int line;
		public int column;
		public Vector3 bottomPosition;
	}

	private static Dictionary<int, PreviewInfo> _previewsInfo;
	public static Dictionary<int, PreviewInfo> PreviewsInfo{
		get{
			if(_previewsInfo == null){
				_previewsInfo = new Dictionary<int, PreviewInfo>();
			}
			return _previewsInfo;
		}
		// Assigning a new map leaves the cached edge ids as they were; only ClearPreviewsInfo
		// resets them.
		set{
			_previewsInfo = value;
		}
	}

	private static int _lastLeftPreview = -1;
	public static int LastLeftPreview{
		get{
			// -1 means not yet found. When nothing matches, the scan repeats on each read; once a
			// key is cached, later entries are ignored.
			if(_lastLeftPreview == -1){
				foreach(KeyValuePair<int, PreviewInfo> entry in PreviewsInfo){
					if(entry.Value.column == 1){
						_lastLeftPreview = entry.Key;
						break;
					}
				}
			}
			return _lastLeftPreview;
		}
	}

	private static int _lastRightPreview = -1;
	public static int LastRightPreview{
		get{
			if(_lastRightPreview == -1){
				// On a big device the right edge is column pagesInPack; otherwise it is column 2.
				int toCompare = CamerasManager.DeviceType == DeviceInterfaceType.BigDevice ? AppSettings.Instance.thisApp.pagesInPack : 2;
				foreach(KeyValuePair<int, PreviewInfo> entry in PreviewsInfo){
					if(entry.Value.column == toCompare){
						_lastRightPreview = entry.Key;
						break;
					}
				}
			}
			return _lastRightPreview;
		}
	}

	private static int _lastBottomPreview = -1;
	public static int LastBottomPreview{
		get{
			if(_lastBottomPreview == -1){
				foreach(KeyValuePair<int, PreviewInfo> entry in PreviewsInfo){
					if(entry.Value.line == 1){
						_lastBottomPreview = entry.Key;
						break;
					}
				}
			}
			return _lastBottomPreview;
		}
	}

	private static int _lastTopPreview = -1;
	public static int LastTopPreview{
		get{
			if(_lastTopPreview == -1){
				int toCompare = CamerasManager.DeviceType == DeviceInterfaceType.BigDevice ? 1 : MarkerManager.topLinePreviewsNumber;
				foreach(KeyValuePair<int, PreviewInfo> entry in PreviewsInfo){
					if(entry.Value.line == toCompare){
						_lastTopPreview = entry.Key;
						break;
					}
				}
			}
			return _lastTopPreview;
		}
	}

	public static readonly int topLinePreviewsNumber = 5;

	public static void ClearPreviewsInfo(){
		if(_previewsInfo != null){
			_previewsInfo.Clear();
		}
		_previewsInfo = null;
		_lastLeftPreview = _lastRightPreview = _lastBottomPreview = _lastTopPreview = -1;
	}
}
