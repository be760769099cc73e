// The platform stand-in's client side: posts rules, shows modal windows, message boxes and menus.
var Welririx = {
	post: function (rule, node, args) {
		var form = document.forms[0];
		form.__rule.value = rule;
		if (node != null) form.__node.value = node;
		form.__args.value = args == null ? '' : args;
		form.submit();
	},
	answer: function (button, hasCallback) {
		if (hasCallback) Welririx.post('__answer', null, button);
		else document.getElementById('w-messagebox').style.display = 'none';
	},
	focus: function (id) {
		var control = document.getElementById(id);
		if (control && !control.disabled) control.focus();
	},
	toggle: function (expander) {
		var list = expander.parentNode.querySelector(':scope > ul:not(.w-menu)');
		var shown = list.style.display != 'none';
		list.style.display = shown ? 'none' : '';
		expander.innerHTML = shown ? '+' : '&#8722;';
	},
	menu: function (link) {
		var menus = document.querySelectorAll('.w-menu'), menu = link.parentNode.querySelector(':scope > .w-menu');
		var show = menu.style.display != 'block';
		for (var i = 0; i < menus.length; i++) menus[i].style.display = 'none';
		menu.style.display = show ? 'block' : 'none';
		return false;
	},
	openWindow: function (url, width, height, title, id) {
		var overlay = document.createElement('div');
		overlay.className = 'w-overlay';
		overlay.id = 'w-window-' + id;
		overlay.innerHTML = '<div class="w-window"><div class="w-title"><span></span><a href="#" class="w-close">&#215;</a></div><iframe></iframe></div>';
		overlay.querySelector('span').textContent = title;
		overlay.querySelector('.w-window').style.width = width + 'px';
		var frame = overlay.querySelector('iframe');
		frame.style.height = height + 'px';
		frame.src = url;
		overlay.querySelector('.w-close').onclick = function () { Welririx.windowClosed(id); return false; };
		document.body.appendChild(overlay);
	},
	closeWindow: function (id) {
		if (window.parent !== window && window.parent.Welririx) window.parent.Welririx.windowClosed(id);
		else location.href = Welririx.root;
	},
	windowClosed: function (id) {
		var overlay = document.getElementById('w-window-' + id);
		if (overlay) overlay.parentNode.removeChild(overlay);
		Welririx.post('__closed', null, id);
	}
};
document.addEventListener('click', function (e) {
	if (!e.target.classList.contains('w-menubutton')) {
		var menus = document.querySelectorAll('.w-menu');
		for (var i = 0; i < menus.length; i++) menus[i].style.display = 'none';
	}
});
