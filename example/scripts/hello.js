// A sample action script: adds one ribbon button that counts its clicks in a cookie.
var clicks = 0;

function eloExpandRibbon() {
    var button = ribbon.addButton("home", "samples", "hello");
    button.title = i18n.get("hello.title");
    button.tooltip = i18n.get("hello.tooltip");
    button.setIcon("hello");
    button.setCallback(function () {
        clicks++;
        log.info("Hello, " + workspace.getUserName() + ": click " + clicks);
        cookies.put("hello.clicks", "" + clicks);
    }, this);
}
