// The news pages' script. Outlook shows a page as a folder's web view and hands it the
// application as window.external.OutlookApplication; the add-in is the Object of its COMAddIn.
// The add-in renders the news of the folder shown (for the news folder, of every folder in the
// news page) and acts on the posts.

function ngApp() { return window.external.OutlookApplication; }
function ngAddIn() { return ngApp().COMAddIns.Item("SelreLix.Connect").Object; }

function ngShowNews()
{
	var folder = ngApp().ActiveExplorer().CurrentFolder;
	document.getElementById("ngNews").innerHTML = ngAddIn().RenderSummaryForFolder(folder.EntryID, folder.StoreID, "");
	var posts = ngPosts();
	for (var i = 0; i < posts.length; i++)
		ngAddActions(posts[i]);
}

function ngPosts()
{
	var posts = [], divs = document.getElementById("ngNews").getElementsByTagName("div");
	for (var i = 0; i < divs.length; i++)
		if (divs[i].className == "ngpost")
			posts.push(divs[i]);
	return posts;
}

function ngAddActions(post)
{
	var bar = document.createElement("div");
	bar.className = "ngactions";
	var actions = [["Mark Read", "read"], ["Delete", "delete"], ["Show Post", "show"], ["Clip", "clip"], ["Post to Blog", "blog"], ["Related Links", "related"]];
	for (var i = 0; i < actions.length; i++)
	{
		var a = document.createElement("a");
		a.href = "#";
		a.innerHTML = actions[i][0];
		a.onclick = ngActionHandler(post, actions[i][1]);
		bar.appendChild(a);
		bar.appendChild(document.createTextNode(" "));
	}
	post.appendChild(bar);
}

function ngActionHandler(post, action)
{
	return function() { ngAct(post, action); return false; };
}

function ngAct(post, action)
{
	var addIn = ngAddIn(), entryId = post.id, storeId = post.getAttribute("storeid");
	if (action == "read" || action == "delete")
	{
		if (action == "read")
			addIn.MarkPostRead(storeId, entryId);
		else
			addIn.DeletePost(storeId, entryId);
		post.parentNode.removeChild(post);
		if (ngPosts().length == 0 && document.getElementById("ngAutoRefresh").value == "True")
			ngShowNews();
	}
	else if (action == "show")
	{
		post.innerHTML = addIn.RenderSummary(entryId, storeId, "", "");
		ngAddActions(post);
	}
	else if (action == "clip")
		addIn.ClipPost(entryId, storeId);
	else if (action == "blog")
		addIn.PostEntryToWeblog(entryId, storeId);
	else if (action == "related")
	{
		var related = document.createElement("div");
		related.className = "ngrelated";
		related.innerHTML = addIn.RenderRelatedLinks(entryId, storeId);
		post.appendChild(related);
	}
}

function ngGetNews() { ngAddIn().GetNews(); }
function ngSync() { ngAddIn().SyncReadStates(); ngShowNews(); }
function ngOptions() { ngAddIn().ShowOptions(); ngShowNews(); }
function ngAddFeed() { ngAddIn().ShowFeedWizard(); }
function ngSubscribe()
{
	var url = document.getElementById("ngFeedUrl").value;
	if (url != "")
		document.getElementById("ngAdded").innerHTML = ngAddIn().AddSubscription(url);
}
